/*
 * Builds a name-keyed catalogue that ties each imaging, link and feature operation to callable
 * delegates and to descriptions of the arguments it takes. The static constructor runs once. It
 * assembles parameter maps and method-description maps for detection and link operations from
 * hand-written entries and from ImageProcessorValueInfo, and it builds a separate MethodInfoDic
 * from ImagingMethodInfoGenerator. Get takes instance IDs mapped to ImageAnalyzingMethods objects
 * and builds one delegate map per instance through CreateDelMap. It then calls
 * SetInformationTypeDic once per enum, in a fixed order, to pair every enum member name with its
 * per-instance delegates and any matching descriptions.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// Static catalogue of the analysis operations. The static constructor fills the maps once per
    /// AppDomain. Get then binds them to the routines of each analysis instance, keyed by the enum
    /// member name.
    /// </summary>
    public static class ImageAnalyzingInformation
    {
        /// <summary>
        /// Filled in the static constructor from ImagingMethodInfoGenerator and keyed by each
        /// info's MethodName. It is handed out as the live dictionary, so anything a caller adds or
        /// removes is seen by every later reader.
        /// </summary>
        private static Dictionary<string, ImagingMethodInfo> methodInfoDic;
        /// <summary>
        /// Parameter descriptions per detection operation, keyed by the DetectionMethodName member
        /// name. Each inner map is keyed by the parameter name, and its values are
        /// AnalysisObjectValueInfo, NumericValueInfo or RangeValueInfo instances.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, object>> DetectionValueInfoMap;
        /// <summary>
        /// Parameter descriptions per link operation, keyed by the LinkMethodName member name.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, object>> LinkValueInfoMap;
        /// <summary>
        /// Method descriptions per detection operation, keyed by the same names as
        /// DetectionValueInfoMap.
        /// </summary>
        private static readonly Dictionary<string, ImagingMethodInfo> DetectionImagingMethodInfoMap;
        /// <summary>
        /// Method descriptions per link operation, keyed by the same names as LinkValueInfoMap.
        /// </summary>
        private static readonly Dictionary<string, ImagingMethodInfo> LinkImagingMethodInfoMap;

        /// <summary>
        /// Read-only only as a property. The dictionary it returns can still be modified.
        /// </summary>
        public static Dictionary<string, ImagingMethodInfo> MethodInfoDic { get => methodInfoDic; }
        /// <summary>
        /// These properties return fixed literals, so the literal text is what any keyed lookup
        /// compares against. Changing a literal changes the key, not just a label.
        /// </summary>
        public static string WORKINGDATA => "WorkingData";
        /// <summary>
        /// Like the rest of this group, this is declared with =&gt; and is a get-only property, not
        /// a const. None of these keys can therefore be used where C# requires a compile-time
        /// constant, such as a switch case label, an attribute argument or an optional parameter
        /// default. Code that needs one of those must repeat the literal, and the two copies then
        /// have to be kept equal by hand.
        /// </summary>
        public static string PREVIOUSOUTPUT => "PreviousOutput";
        /// <summary>
        /// The property name and its literal differ: SRCCH yields "SrcImgCh". Stored data or
        /// configuration keyed by this value holds the literal. A text search for SRCCH will not
        /// find those places, and a search for "SrcImgCh" will not find code that reads the key
        /// through this property.
        /// </summary>
        public static string SRCCH => "SrcImgCh";
        /// <summary>
        /// YCVCH and YCVDC differ only in their last two letters, both in the property names and in
        /// the literals ("YCVImageCh" against "YCVImageDc"). Using one where the other was meant
        /// still compiles and simply selects the other key.
        /// </summary>
        public static string YCVCH => "YCVImageCh";
        /// <summary>
        /// How a lookup compares this literal depends on the comparer of the dictionary it is used
        /// with. Under the default comparer of Dictionary&lt;string, T&gt;, which is ordinal and
        /// case-sensitive, "YCVImageDc" and "YCVImageDC" are two different keys.
        /// </summary>
        public static string YCVDC => "YCVImageDc";

        /// <summary>
        /// The literal equals the name of the LinkTrees type, which the CreateLinkTrees delegate
        /// returns and the Linked feature delegates in CreateDelMap take. The two are not tied
        /// together: renaming that type leaves this key unchanged, and changing this literal leaves
        /// the type unchanged.
        /// </summary>
        public static string LINKTREES => "LinkTrees";

        /// <summary>
        /// TEMPTREE and TEMPPATH share a prefix in their property names but return different
        /// literals, "TemplateTree" and "TemplatePath". Only the literal acts as a key, so the
        /// shared prefix means nothing to a lookup.
        /// </summary>
        public static string TEMPTREE => "TemplateTree";

        /// <summary>
        /// A string literal is interned, so every read of this property yields the same string
        /// instance and two reads are reference-equal. That reference equality does not extend to
        /// an equal string built at run time, such as one read from saved data. Only string
        /// equality matches such a value against this key.
        /// </summary>
        public static string TEMPPATH => "TemplatePath";

        /// <summary>
        /// The property name ends in DID while the literal ends in Dic, so the key is
        /// "LinkNameToDetectNameDic". Saved data or other lookups must use that literal, not
        /// anything derived from the property name.
        /// </summary>
        public static string LINKNAMETODETECTNAMEDID => "LinkNameToDetectNameDic"; 

        /// <summary>
        /// UNIQUEID, OBJECTID and OBJECTIDGENERATOR return short upper-case literals, unlike the
        /// mixed-case keys above. Under the default ordinal, case-sensitive comparer of
        /// Dictionary&lt;string, T&gt;, "UID" matches neither "Uid" nor "uid".
        /// </summary>
        public static string UNIQUEID => "UID";

        /// <summary>
        /// "OID" is also the first three characters of OBJECTIDGENERATOR's literal "OIDGENERATOR".
        /// Exact-key dictionary lookups keep the two apart. A prefix test such as StartsWith("OID")
        /// would match both.
        /// </summary>
        public static string OBJECTID => "OID";

        /// <summary>
        /// The literal joins its parts with no separator and is all upper case. A key written as
        /// "OIDGenerator" or "OID_GENERATOR" is a different string and will not match it.
        /// </summary>
        public static string OBJECTIDGENERATOR => "OIDGENERATOR";
        /// <summary>
        /// The literal is used exactly as written. Any stored data keyed by it must match this
        /// spelling.
        /// </summary>
        public static string FLOATIMAGE => "FlaotImage";
        /// <summary>
        /// BINARYIMAGE, BEFOREIMAGE and AFTERIMAGE each return a literal that spells the property
        /// name in mixed case followed the same way by "Image". Changing any of them changes the
        /// key under which their data is stored and found.
        /// </summary>
        public static string BINARYIMAGE => "BinaryImage";
        /// <summary>
        /// BEFOREIMAGE and AFTERIMAGE are two independent keys. Nothing in this class relates their
        /// values to each other or to any operation, so whatever pairing they have lives in the
        /// code that uses them.
        /// </summary>
        public static string BEFOREIMAGE => "BeforeImage";
        /// <summary>
        /// Renaming this property while keeping "AfterImage" leaves every stored key valid.
        /// Changing the literal orphans whatever was stored under the old text.
        /// </summary>
        public static string AFTERIMAGE => "AfterImage";
        /// <summary>
        /// The literal matches the name of the ZTargetType type, which is the last parameter of the
        /// ConvertIImageDataToFilteredImageYRegions delegate in CreateDelMap. That match is only
        /// textual: this property is a string key and carries no ZTargetType value.
        /// </summary>
        public static string ZTARGETTYPE => "ZTargetType";

        /// <summary>
        /// Every indexer lookup into ImageProcessorValueInfo below throws KeyNotFoundException if
        /// its name is absent. A duplicate key in any collection initializer throws
        /// ArgumentException. Inside a static constructor, either failure surfaces as
        /// TypeInitializationException, and every later access to this class fails the same way.
        /// </summary>
        static ImageAnalyzingInformation()
        {
            #region value
            // Operations with a hand-written entry here declare their parameters locally. The rest
            // reuse the ImageProcessorValueInfo entry under the same name, so that entry's
            // definition governs them. Operation names that appear in neither place get no
            // ValueInfoMap in Get.
            Dictionary<string, Dictionary<string, object>> detectValueInfoMap = new Dictionary<string, Dictionary<string, object>>()
            {
                {
                    /* MeanImage */
                    DetectionMethodName.MeanImage.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m, 
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* Sobel */
                    DetectionMethodName.Sobel.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 30.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* Laplace */
                    DetectionMethodName.Laplace.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 30.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* Gaussian */
                    DetectionMethodName.Gaussian.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* DilationImage */
                    DetectionMethodName.DilationImage.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* ErosionImage */
                    DetectionMethodName.ErosionImage.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* MedianImage */
                    DetectionMethodName.MedianImage.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Mask Size", Description = "Mask Size",Unit = "μm" }}}
                    }
                },
                {
                    /* Thr Trunc */
                    DetectionMethodName.ThresholdTruncation.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ThresholdTruncation.ToString()]
                },
                {
                    /* Thr 0 */
                    DetectionMethodName.ThresholdToZero.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ThresholdToZero.ToString()]
                },
                {
                    /* Thr */
                    DetectionMethodName.Threshold.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.Threshold.ToString()]
                },
                {
                    /* Thr Otsu */
                    DetectionMethodName.ThresholdOtsu.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ThresholdOtsu.ToString()]
                },
                {
                    /* Ad Thr */
                    DetectionMethodName.AdaptiveThreshold.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Object Size", Description = "Diameter of object",Unit = "μm" }}},
                        {"userThreshold", new NumericValueInfo(){ Minimum = 0.000m,Maximum = 1.000m, DecimalPlaces = 3, Default = 0.900m,
                            Attribute = new ItemAttr(){ Name = "userThreshold" ,Caption = "Object Detectivity",Description= "Object Detectivity",Unit = "" }}}
                    }
                },
                {
                    /* Thr Sigma */
                    DetectionMethodName.ThresholdSigma.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ThresholdSigma.ToString()]
                },
                {
                    /* Ad Thr Sigma */
                    DetectionMethodName.AdaptiveSigmaThreshold.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"maskSize",   new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "maskSize", Caption = "Object Size", Description = "Diameter of object",Unit = "μm" }}},
                        {"userThreshold", new NumericValueInfo(){ Minimum = 0.000m,Maximum = 1.000m, DecimalPlaces = 3, Default = 0.900m,
                            Attribute = new ItemAttr(){ Name = "userThreshold",  Caption = "Object Detectivity" ,Description = "Object Detectivity",Unit = "" }}},
                        {"ratio", new NumericValueInfo() { Minimum = 0.0m, Maximum = 20.0m, DecimalPlaces = 1, Default = 3.0m,
                            Attribute = new ItemAttr() { Name = "ratio",  Caption = "Ratio" ,Description = "Threshold = ratio * sigma",Unit = "" }} }
                    }
                },
                {
                    /* DilationCircle */
                    DetectionMethodName.DilationCircle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Diameter" , Description = "Diameter of a circular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* DilationRectangle */
                    DetectionMethodName.DilationRectangle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length" , Description = "Length of a rectangular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* ErosionCircle */
                    DetectionMethodName.ErosionCircle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Diameter" , Description = "Diameter of a circular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* ErosionRectangle */
                    DetectionMethodName.ErosionRectangle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length" , Description = "Length of a rectangular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* ClosingCircle */
                    DetectionMethodName.ClosingCircle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Diameter" , Description = "Diameter of a circular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* ClosingRectangle */
                    DetectionMethodName.ClosingRectangle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length" , Description = "Length of a rectangular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* OpeningCircle */
                    DetectionMethodName.OpeningCircle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Diameter" , Description = "Diameter of a circular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* OpeningRectangle */
                    DetectionMethodName.OpeningRectangle.ToString(),
                    new Dictionary<string, object>(){
                        {"src",new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length" , Description = "Length of a rectangular structuring element",Unit = "μm" }}}
                    }
                },
                {
                    /* Find Maximum Distance */
                    DetectionMethodName.FindMaximumDistance.ToString(),
                    new Dictionary<string, object>(){
                       {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                       {"size1",        new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size1", Caption = "Minimum Point Distance"  , Description = "Diameter of object",Unit = "μm" }}},
                        {"size2",        new NumericValueInfo(){ Minimum = 0.0m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size2", Caption = "Remove Size" ,  Description = "Diameter of object",Unit = "μm" }}}
                    }
                },
                {
                    /* Find Maximum Image */
                    DetectionMethodName.FindMaximumImage.ToString(),
                    new Dictionary<string, object>(){
                        {"src1",        new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"src2", new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.0m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Remove Size" , Description = "Diameter of object",Unit = "μm" }}}
                    }
                },
                {
                    /* Skeleton3D */
                    DetectionMethodName.Skeleton3D.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.Skeleton3D.ToString()]
                },
                {
                    /* Pruning3D */
                    DetectionMethodName.Pruning3D.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.BinaryImage }},
                        {"length", new NumericValueInfo(){ Minimum =0.10m,Maximum = 100.00m, DecimalPlaces = 2, Default = 1.00m,
                            Attribute = new ItemAttr(){ Name = "length", Caption = "Length", Description = "Branch length",Unit = "μm" }}}
                    }
                },
                {
                    /* DivideEachRegion */
                    DetectionMethodName.DivideEachRegion.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.DivideEachRegion.ToString()]
                },
                {
                    /* EndPointLabeling */
                    DetectionMethodName.EndPointLabeling.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.EndPointLabeling.ToString()]
                },
                {
                    /* JuncPointLabeling */
                    DetectionMethodName.JuncPointLabeling.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.JuncPointLabeling.ToString()]
                },
                {
                    /* LineLabeling */
                    DetectionMethodName.LineLabeling.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.LineLabeling.ToString()]
                },
                {   
                    /* DilateRegion */
                    DetectionMethodName.DilateRegion.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length", Description = "Half of the length of a rectangular structuring element" ,Unit = "μm" }}}
                    }
                },
                {
                    /* ErodeRegion */
                    DetectionMethodName.ErodeRegion.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"size",    new NumericValueInfo(){ Minimum = 0.1m,Maximum = 300.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr(){ Name = "size", Caption = "Length", Description = "Half of the length of a rectangular structuring element", Unit = "μm" }}}
                    }
                },
                {
                    /* SubRegion */
                    DetectionMethodName.SubRegion.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.SubRegion.ToString()]
                },
                {
                    /* AndRegion */
                    DetectionMethodName.AndRegion.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.AndRegion.ToString()]
                },
                {
                    /* ExpandRegion3D */
                    DetectionMethodName.ExpandRegion3D.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ExpandRegion3D.ToString()]
                },
                {
                    /* OrExpandRegion3D */
                    DetectionMethodName.OrExpandRegion3D.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.OrExpandRegion3D.ToString()]
                },
                {
                    /* ExpandImage3D */
                    DetectionMethodName.ExpandImage3D.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ExpandImage3D.ToString()]
                },
                {
                    /* OrExpandImage3D */
                    DetectionMethodName.OrExpandImage3D.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.OrExpandImage3D.ToString()]
                },
                {
                    /* FillUp */
                    DetectionMethodName.FillUp.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.FillUp.ToString()]
                },
                {
                    /* ExcludeEdge */
                    DetectionMethodName.ExcludeEdge.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ExcludeEdge.ToString()]
                },
                {
                    /* CloneIImageData */
                    DetectionMethodName.CloneIImageData.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.CloneIImageData.ToString()]
                },
                {
                    /* ReleaseIImageData */
                    DetectionMethodName.ReleaseIImageData.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ReleaseIImageData.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageFloat */
                    DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageByte */
                    DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageYRegions */
                    DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString()]
                },
                {
                    /* AddImage */
                    DetectionMethodName.AddImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.AddImage.ToString()]
                },
                {
                    /* AddSImage */
                    DetectionMethodName.AddSImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.AddSImage.ToString()]
                },
                {
                    /* SubImage */
                    DetectionMethodName.SubImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.SubImage.ToString()]
                },
                {
                    /* SubSImage */
                    DetectionMethodName.SubSImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.SubSImage.ToString()]
                },
                {
                    /* MulImage */
                    DetectionMethodName.MulImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.MulImage.ToString()]
                },
                {
                   /* MulSImage */
                    DetectionMethodName.MulSImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.MulSImage.ToString()]
                },
                {
                   /* DivImage */
                    DetectionMethodName.DivImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.DivImage.ToString()]
                },
                {
                    /* DivSImage */
                    DetectionMethodName.DivSImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.DivSImage.ToString()]
                },
                {
                    /* OrImage */
                    DetectionMethodName.OrImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.OrImage.ToString()]
                },
                {
                    /* AndImage */
                    DetectionMethodName.AndImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.AndImage.ToString()]
                },
                {
                    /* XorImage */
                    DetectionMethodName.XorImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.XorImage.ToString()]
                },
                {
                    /* NotImage */
                    DetectionMethodName.NotImage.ToString(),
                    ImageProcessorValueInfo.ValueInfo[DetectionMethodName.NotImage.ToString()]
                },
                {
                    /* SizeFilter */
                    DetectionMethodName.SizeFilter.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"range",   new RangeValueInfo(){ Minimum = 0.0m, Maximum = 1000000000.0m, DecimalPlaces = 1, BeginDefault = 50.0m, EndDefault = 30000.0m, Gamma =4,
                            Attribute =new ItemAttr(){ Name = "range",  Caption = "Range", Description = "Filtering range; 2D:Area, 3D:Volume",Unit = "μm² or μm³" }}}
                    }
                },
                {
                    /* DiameterFilter */
                    DetectionMethodName.DiameterFilter.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"range",   new RangeValueInfo(){ Minimum = 0.0m, Maximum = 3000.0m, DecimalPlaces = 1, BeginDefault = 10.0m, EndDefault = 100.0m, 
                            Attribute =new ItemAttr(){ Name = "range",  Caption = "Range", Description = "Filtering range",Unit = "μm" }}}
                    }
                },
                {
                    /* RoundnessFilter */
                    DetectionMethodName.RoundnessFilter.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"range",    new RangeValueInfo(){ Minimum = 0.00m, Maximum = 1.00m, DecimalPlaces = 2, BeginDefault =0.50m, EndDefault = 1.00m,
                            Attribute =new ItemAttr(){ Name = "range",  Caption = "Range",  Description = "Filtering range; 2D:Circularity, 3D:Sphericity",Unit = "" }}}
                    }
                },
                {
                    /* MeanIntensityFilter */
                    DetectionMethodName.MeanIntensityFilter.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"ch",      new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.Image , Attribute = new ItemAttr(){ Name = "ch" ,Caption = "Ch", Description = "Calculate feature from Ch.",Unit = "" }}},
                        {"range",   new RangeValueInfo(){ Minimum = 0.0m, Maximum = 100000m, DecimalPlaces = 1, BeginDefault = 110.0m, EndDefault = 4000.0m, Gamma =3,
                            Attribute =new ItemAttr(){ Name = "range",  Caption = "Range", Description = "Filtering range",Unit = "" }}}
                    }
                },
                {
                    /* ROIFilter */
                    DetectionMethodName.ROIFilter.ToString(),
                    new Dictionary<string, object>(){
                        {"src",          new AnalysisObjectValueInfo(){ ObjectType = EAnalysisObjectType.ObjectAndObjectList }},
                        {"ratio",    new NumericValueInfo(){ Minimum = 0.00m, Maximum = 1.00m, DecimalPlaces = 2, Default = 1.00m,
                            Attribute = new ItemAttr(){ Name = "ratio",   Caption = "ROI Size Ratio", Description = "Length ratio of ROI (Region Of Interest)",Unit = "" }}}
                    }
                },
            };
            // Link operations take all their parameter descriptions from ImageProcessorValueInfo.
            // All four names must exist there, or the static constructor fails.
            Dictionary<string, Dictionary<string, object>> linkValueInfoMap = new Dictionary<string, Dictionary<string, object>>()
            {
                 {
                    /* Include */
                    LinkMethodName.Include.ToString(),
                    ImageProcessorValueInfo.ValueInfo[LinkMethodName.Include.ToString()]
                },
                 {
                    /* IncludeToMany */
                    LinkMethodName.IncludeToMany.ToString(),
                    ImageProcessorValueInfo.ValueInfo[LinkMethodName.IncludeToMany.ToString()]
                },
                 {
                    /* Neighbor */
                    LinkMethodName.Neighbor.ToString(),
                    ImageProcessorValueInfo.ValueInfo[LinkMethodName.Neighbor.ToString()]
                }
                ,
                 {
                    /* NeighborToMany */
                    LinkMethodName.NeighborToMany.ToString(),
                    ImageProcessorValueInfo.ValueInfo[LinkMethodName.NeighborToMany.ToString()]
                }
            };
            #endregion

            #region detecton method map
            // Most entries reuse ImageProcessorValueInfo.ImagingMethodInfoDic. Only the five
            // object filters at the end build their own ImagingMethodInfo, with MethodType
            // DetectionFilter and ObjectAndObjectList output. That output matches the
            // ObjectAndObjectList "src" those filters declare in the value map, so a filter's
            // result can feed another filter.
            Dictionary<string, ImagingMethodInfo> detectImagingMethodInfoMap = new Dictionary<string, ImagingMethodInfo>()
            {
                {
                    /* MeanImage */
                    DetectionMethodName.MeanImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.MeanImage.ToString()]
                },
                {
                    /* Sobel */
                    DetectionMethodName.Sobel.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Sobel.ToString()]
                },
                {
                    /* Laplace */
                    DetectionMethodName.Laplace.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Laplace.ToString()]
                },
                {
                    /* Gaussian */
                    DetectionMethodName.Gaussian.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Gaussian.ToString()]
                },
                {
                    /* DilationImage */
                    DetectionMethodName.DilationImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DilationImage.ToString()]
                },
                {
                    /* ErosionImage */
                    DetectionMethodName.ErosionImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ErosionImage.ToString()]
                },
                {
                    /* MedianImage */
                    DetectionMethodName.MedianImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.MedianImage.ToString()]
                },
                {
                    /* Thr Trunc */
                    DetectionMethodName.ThresholdTruncation.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ThresholdTruncation.ToString()]
                },
                {
                    /* Thr 0 */
                    DetectionMethodName.ThresholdToZero.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ThresholdToZero.ToString()]
                },
                {
                    /* Thr */
                    DetectionMethodName.Threshold.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Threshold.ToString()]
                },
                {
                    /* Thr Otsu */
                    DetectionMethodName.ThresholdOtsu.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ThresholdOtsu.ToString()]
                },
                {
                    /* Ad Thr */
                    DetectionMethodName.AdaptiveThreshold.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AdaptiveThreshold.ToString()]
                },
                {
                    /* Thr Sigma */
                    DetectionMethodName.ThresholdSigma.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ThresholdSigma.ToString()]
                },
                {
                    /* Ad Thr Sigma */
                    DetectionMethodName.AdaptiveSigmaThreshold.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AdaptiveSigmaThreshold.ToString()]
                },
                {
                    /* DilationCircle */
                    DetectionMethodName.DilationCircle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DilationCircle.ToString()]
                },
                {
                    /* DilationRectangle */
                    DetectionMethodName.DilationRectangle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DilationRectangle.ToString()]
                },
                {
                    /* ErosionCircle */
                    DetectionMethodName.ErosionCircle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ErosionCircle.ToString()]
                },
                {
                    /* ErosionRectangle */
                    DetectionMethodName.ErosionRectangle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ErosionRectangle.ToString()]
                },
                {
                    /* ClosingCircle */
                    DetectionMethodName.ClosingCircle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ClosingCircle.ToString()]
                },
                {
                    /* ClosingRectangle */
                    DetectionMethodName.ClosingRectangle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ClosingRectangle.ToString()]
                },
                {
                    /* OpeningCircle */
                    DetectionMethodName.OpeningCircle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.OpeningCircle.ToString()]
                },
                {
                    /* OpeningRectangle */
                    DetectionMethodName.OpeningRectangle.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.OpeningRectangle.ToString()]
                },
                {
                    /* Find Maximum Distance */
                    DetectionMethodName.FindMaximumDistance.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.FindMaximumDistance.ToString()]
                },
                {
                    /* Find Maximum Image */
                    DetectionMethodName.FindMaximumImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.FindMaximumImage.ToString()]
                },
                {
                    /* Skeleton3D */
                    DetectionMethodName.Skeleton3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Skeleton3D.ToString()]
                },
                {
                    /* Pruning3D */
                    DetectionMethodName.Pruning3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.Pruning3D.ToString()]
                },
                {
                    /* DivideEachRegion */
                    DetectionMethodName.DivideEachRegion.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DivideEachRegion.ToString()]
                },
                {
                    /* EndPointLabeling */
                    DetectionMethodName.EndPointLabeling.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.EndPointLabeling.ToString()]
                },
                {
                    /* JuncPointLabeling */
                    DetectionMethodName.JuncPointLabeling.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.JuncPointLabeling.ToString()]
                },
                {
                    /* LineLabeling */
                    DetectionMethodName.LineLabeling.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.LineLabeling.ToString()]
                },
                {   
                    /* DilateRegion */
                    DetectionMethodName.DilateRegion.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DilateRegion.ToString()]
                },
                {
                    /* ErodeRegion */
                    DetectionMethodName.ErodeRegion.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ErodeRegion.ToString()]
                },
                {
                    /* SubRegion */
                    DetectionMethodName.SubRegion.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.SubRegion.ToString()]
                },
                {
                    /* AndRegion */
                    DetectionMethodName.AndRegion.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AndRegion.ToString()]
                },
                {
                    /* ExpandRegion3D */
                    DetectionMethodName.ExpandRegion3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ExpandRegion3D.ToString()]
                },
                {
                    /* OrExpandRegion3D */
                    DetectionMethodName.OrExpandRegion3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.OrExpandRegion3D.ToString()]
                },
                {
                    /* ExpandImage3D */
                    DetectionMethodName.ExpandImage3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ExpandImage3D.ToString()]
                },
                {
                    /* OrExpandImage3D */
                    DetectionMethodName.OrExpandImage3D.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.OrExpandImage3D.ToString()]
                },
                {
                    /* FillUp */
                    DetectionMethodName.FillUp.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.FillUp.ToString()]
                },
                {
                    /* ExcludeEdge */
                    DetectionMethodName.ExcludeEdge.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ExcludeEdge.ToString()]
                },
                {
                    /* CloneIImageData */
                    DetectionMethodName.CloneIImageData.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.CloneIImageData.ToString()]
                },
                {
                    /* ReleaseIImageData */
                    DetectionMethodName.ReleaseIImageData.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ReleaseIImageData.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageFloat */
                    DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageByte */
                    DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString()]
                },
                {
                    /* ConvertIImageDataToFilteredImageYRegions */
                    DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString()]
                },
                {
                    /* AddImage */
                    DetectionMethodName.AddImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AddImage.ToString()]
                },
                {
                    /* AddSImage */
                    DetectionMethodName.AddSImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AddSImage.ToString()]
                },
                {
                    /* SubImage */
                    DetectionMethodName.SubImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.SubImage.ToString()]
                },
                {
                    /* SubSImage */
                    DetectionMethodName.SubSImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.SubSImage.ToString()]
                },
                {
                    /* MulImage */
                    DetectionMethodName.MulImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.MulImage.ToString()]
                },
                {
                    /* MulSImage */
                    DetectionMethodName.MulSImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.MulSImage.ToString()]
                },
                {
                    /* DivImage */
                    DetectionMethodName.DivImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DivImage.ToString()]
                },
                {
                    /* DivSImage */
                    DetectionMethodName.DivSImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.DivSImage.ToString()]
                },
                {
                    /* OrImage */
                    DetectionMethodName.OrImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.OrImage.ToString()]
                },
                {
                    /* AndImage */
                    DetectionMethodName.AndImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.AndImage.ToString()]
                },
                {
                    /* XorImage */
                    DetectionMethodName.XorImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.XorImage.ToString()]
                },
                {
                    /* NotImage */
                    DetectionMethodName.NotImage.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[DetectionMethodName.NotImage.ToString()]
                },
                {
                    /* SizeFilter */
                    DetectionMethodName.SizeFilter.ToString(),
                    new ImagingMethodInfo() {
                        MethodType = AnalysisMethodType.DetectionFilter,
                        Description = "Filters objects by the size.",
                        OutputInfo = new AnalysisObjectValueInfo() {
                            ObjectType = EAnalysisObjectType.ObjectAndObjectList
                        }
                    }
                },
                {
                    /* DiameterFilter */
                    DetectionMethodName.DiameterFilter.ToString(),
                    new ImagingMethodInfo() {
                        MethodType = AnalysisMethodType.DetectionFilter,
                        Description = "Filters objects by the diameter.",
                        OutputInfo = new AnalysisObjectValueInfo() {
                            ObjectType = EAnalysisObjectType.ObjectAndObjectList
                        }
                    }
                },
                {
                    /* RoundnessFilter */
                    DetectionMethodName.RoundnessFilter.ToString(),
                    new ImagingMethodInfo() {
                        MethodType = AnalysisMethodType.DetectionFilter,
                        Description = "Filters objects by the roundness.",
                        OutputInfo = new AnalysisObjectValueInfo() {
                            ObjectType = EAnalysisObjectType.ObjectAndObjectList
                        }
                    }
                },
                {
                    /* MeanIntensityFilter */
                    DetectionMethodName.MeanIntensityFilter.ToString(),
                    new ImagingMethodInfo() {
                        MethodType = AnalysisMethodType.DetectionFilter,
                        Description = "Filters objects by the mean intensity.",
                        OutputInfo = new AnalysisObjectValueInfo() {
                            ObjectType = EAnalysisObjectType.ObjectAndObjectList
                        }
                    }
                },
                {
                    /* ROIFilter */
                    DetectionMethodName.ROIFilter.ToString(),
                    new ImagingMethodInfo() {
                        MethodType = AnalysisMethodType.DetectionFilter,
                        Description = "Filters objects by ROI (Region Of Interest).",
                        OutputInfo = new AnalysisObjectValueInfo() {
                            ObjectType = EAnalysisObjectType.ObjectAndObjectList
                        }
                    }
                },
            };
            #endregion

            #region link method map
            // Link method descriptions, keyed the same way as linkValueInfoMap.
            Dictionary<string, ImagingMethodInfo> linkImagingMethodInfoMap = new Dictionary<string, ImagingMethodInfo>()
            {
                {
                    /* Include */
                    LinkMethodName.Include.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.Include.ToString()]
                },
                 {
                    /* IncludeToMany */
                    LinkMethodName.IncludeToMany.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.IncludeToMany.ToString()]
                },
                 {
                    /* Neighbor */
                    LinkMethodName.Neighbor.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.Neighbor.ToString()]
                }
                ,
                 {
                    /* NeighborToMany */
                    LinkMethodName.NeighborToMany.ToString(),
                    ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.NeighborToMany.ToString()]
                }
            };
            // The readonly fields are assigned only here, after both initializers have finished,
            // so a failed initializer never leaves a half-filled map behind.
            DetectionValueInfoMap = detectValueInfoMap;
            // The detection value map and this method map list the same names. Some detection
            // operations that CreateDelMap binds appear in neither map. Examples are
            // DynamicThreshold, DynamicSigmaThreshold, BinarizeRegion, EndPoints3D, Junctions3D,
            // PointLabeling, ExpandRegion, CreateIImageData, and the ConvertYCVImageToIImageData
            // and ConvertCorrectedImage variants. Get gives those names a DelegateDic only, with
            // ValueInfoMap and ImagingMethodInfo left at their defaults.
            DetectionImagingMethodInfoMap = detectImagingMethodInfoMap;
            // Covers Include, IncludeToMany, Neighbor and NeighborToMany. CreateLinkTrees also has
            // a delegate in CreateDelMap but is in neither link map, so its entry from Get carries
            // delegates and nothing else.
            LinkValueInfoMap = linkValueInfoMap;
            // The class is not partial, and Get is its only member that reads these four maps.
            // Their contents therefore leave the class only as ValueInfoMap and ImagingMethodInfo
            // values on the InformationType entries that Get returns.
            LinkImagingMethodInfoMap = linkImagingMethodInfoMap;
            // methodInfoDic is built separately from the maps above, from whatever
            // ImagingMethodInfoGenerator.Generate returns.
            methodInfoDic = new Dictionary<string, ImagingMethodInfo>();
            // Runs after the four maps are assigned, so a failure here leaves the class unusable
            // even though those maps are complete. A null sequence throws NullReferenceException
            // at the foreach. A null element throws the same when its MethodName is read. A null
            // MethodName makes Dictionary.Add throw ArgumentNullException. Inside the static
            // constructor, each of these surfaces as TypeInitializationException.
            IEnumerable<ImagingMethodInfo> infos = ImagingMethodInfoGenerator.Generate();
            // The sequence is enumerated exactly once, here. If Generate yields its items lazily,
            // any exception raised while producing them is thrown inside this loop and ends the
            // static constructor with whatever entries were already added.
            foreach (ImagingMethodInfo info in infos)
            {
                // Add, not the indexer: two generated infos with the same MethodName throw
                // ArgumentException here, and that aborts the static constructor.
                methodInfoDic.Add(info.MethodName, info);
            }

            #endregion
        }

        /// <summary>
        /// Set Information to ImageAnalyzingMethods
        /// </summary>
        public static Dictionary<string, InformationType> Get(Dictionary<int, ImageAnalyzingMethods> imgAnaDic)
        {
            // A null dictionary is rejected up front. An empty dictionary is accepted and yields
            // entries whose DelegateDic is empty.
            if (imgAnaDic == null)
            {
                // The parameter name is passed as a string literal. Renaming the parameter leaves
                // this text unchanged, so the exception would then name a parameter that no longer
                // exists.
                throw new ArgumentNullException("imgAnaDic");
            }

            // model with InstanceID
            Dictionary<int, Dictionary<string, Delegate>> dataDic = new Dictionary<int, Dictionary<string, Delegate>>();
            // One delegate map per instance ID. Each map is bound to that instance's
            // ImageAnalyzingMethods and its own ImageProcessor, so calls through it act on that
            // instance's objects.
            foreach (int key in imgAnaDic.Keys)
            {
                // Reading ImageProcessor from the same value keeps the two halves of the map
                // paired. A null value here throws NullReferenceException before any delegate is
                // built.
                dataDic[key] = CreateDelMap(imgAnaDic[key], imgAnaDic[key].ImageProcessor);
            }

            #region Set InformationTypeDic

            // One InformationType per enum member name, collected across all three enums.
            Dictionary<string, InformationType> data = new Dictionary<string, InformationType>();

            // Detection is filled first, then link, then feature. A name that appears in more than
            // one enum is overwritten by the later pass, with the later pass's maps.
            SetInformationTypeDic(ref data, typeof(DetectionMethodName), dataDic, DetectionValueInfoMap, DetectionImagingMethodInfoMap);
            // Detection and link names come from separate enums. A shared name would be taken by
            // this pass, with the link maps, and the detection entry for it would be lost.
            // CreateLinkTrees gets only delegates from this pass, because neither link map holds
            // it.
            SetInformationTypeDic(ref data, typeof(LinkMethodName), dataDic, LinkValueInfoMap, LinkImagingMethodInfoMap);
            // Features use the four-argument overload. They get delegates but never a ValueInfoMap
            // or ImagingMethodInfo, because both maps are null.
            SetInformationTypeDic(ref data, typeof(FeatureMethodName), dataDic, null);

            // Keys are the member names of DetectionMethodName, LinkMethodName and
            // FeatureMethodName. Each DelegateDic has one entry per key of imgAnaDic. For example,
            // IDs 1 and 2 give data["Threshold"].DelegateDic keys 1 and 2, bound to the
            // ImageProcessor of each instance. A new result dictionary and new InformationType
            // objects are built on every call.
            return data;
            #endregion
        }

        /// <summary>
        /// Overload for callers with no method-description map. It forwards null, so
        /// ImagingMethodInfo stays unset.
        /// </summary>
        private static void SetInformationTypeDic(ref Dictionary<string, InformationType> data, Type enumType,
                                                    Dictionary<int, Dictionary<string, Delegate>> delegateDic,
                                                    Dictionary<string, Dictionary<string, object>> valueInfoMap)
        {
            // Get calls this overload only for features, with valueInfoMap also null. Both null
            // checks in the main overload then fail at their first test, and feature entries
            // receive delegates only.
            SetInformationTypeDic(ref data, enumType, delegateDic, valueInfoMap, null);
        }
        /// <summary>
        /// Creates an entry for every member of enumType, whether or not it has parameter or method
        /// info. The entry holds one delegate per instance ID, plus the maps for that name when
        /// they exist.
        /// </summary>
        private static void SetInformationTypeDic(ref Dictionary<string, InformationType> data, Type enumType,
                                                    Dictionary<int, Dictionary<string, Delegate>> delegateDic,
                                                    Dictionary<string, Dictionary<string, object>> valueInfoMap,
                                                    Dictionary<string, ImagingMethodInfo> imagingMethodInfoMap)
        {
            // Enum.GetValues drives the keys, not the maps. Adding an enum member therefore
            // requires a matching delegate in CreateDelMap.
            foreach (object name in Enum.GetValues(enumType))
            {
                // The boxed enum value's ToString gives the member name, matching the ToString
                // keys used in the static maps and in CreateDelMap. If two members of an enum
                // share one underlying value, GetValues yields that value twice and ToString
                // returns the same name both times. Only one of those names then gets an entry.
                string key = name.ToString();
                // Any entry already stored under this name, including one from an earlier enum
                // pass, is replaced.
                data[key] = new InformationType();
                // Setting DelegateDic through data[key] works because InformationType is a class.
                // If it were a struct, the indexer would hand back a copy and the assignment could
                // not stand. Each name gets its own dictionary, so no two entries share a
                // DelegateDic.
                data[key].DelegateDic = new Dictionary<int, Delegate>();
                // Instance IDs are visited in the dictionary's enumeration order, and each one
                // contributes the delegate CreateDelMap built for this name. For example, IDs 3
                // and 7 give data["Sobel"].DelegateDic keys 3 and 7, each bound to the Sobel
                // method of a different ImageAnalyzingMethods object. With no IDs the loop body
                // never runs.
                foreach (KeyValuePair<int, Dictionary<string, Delegate>> item in delegateDic)
                {
                    // Throws KeyNotFoundException if CreateDelMap has no delegate for this enum
                    // member. The whole Get call then fails, not just this entry.
                    data[key].DelegateDic[item.Key] = item.Value[key];
                }
                // Names with no parameter description are still kept. Their ValueInfoMap is simply
                // left at its default.
                if (valueInfoMap != null && valueInfoMap.ContainsKey(key))
                {
                    // For AdaptiveSigmaThreshold this is the hand-written map: an image src,
                    // maskSize 0.1 to 300 with default 1.0, userThreshold 0 to 1 with default 0.9,
                    // and ratio 0 to 20 with default 3.0. For ThresholdOtsu it is whatever
                    // ImageProcessorValueInfo.ValueInfo held under that name when the static
                    // constructor ran.
                    data[key].ValueInfoMap = valueInfoMap[key];
                }
                // Same rule as above, applied to the method description.
                if (imagingMethodInfoMap != null && imagingMethodInfoMap.ContainsKey(key))
                {
                    // For the five object filters this is the locally built DetectionFilter info
                    // with ObjectAndObjectList output. For the other mapped detection names and
                    // the four link names, it is the entry taken from
                    // ImageProcessorValueInfo.ImagingMethodInfoDic. Feature names arrive with this
                    // map null, so ContainsKey is never called on it.
                    data[key].ImagingMethodInfo = imagingMethodInfoMap[key];
                }
            }
        }
        /// <summary>
        /// Create Method and Function Map
        /// </summary>
        private static Dictionary<string, Delegate> CreateDelMap(
                                                    ImageAnalyzingMethods imageAnalyzingMethods,
                                                    ImageProcessor imageProcessor)
        {
            // Keys are enum member names. Every member of DetectionMethodName, LinkMethodName and
            // FeatureMethodName must appear here, or Get throws for it. Each delegate type fixes
            // the argument list an operation is called with. For example, AdaptiveSigmaThreshold
            // takes an image and three doubles, one each for maskSize, userThreshold and ratio
            // declared in its value map. The range filters take MinMax<decimal>, which pairs with
            // their RangeValueInfo "range" entries. Some entries bind to imageAnalyzingMethods and
            // others to imageProcessor directly. Moving an operation between the two changes which
            // object receives the call, not the key.
            return new Dictionary<string, Delegate>() {
                { DetectionMethodName.MeanImage.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.MeanImage) },
                { DetectionMethodName.Sobel.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.Sobel) },
                { DetectionMethodName.Laplace.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.Laplace) },
                { DetectionMethodName.Gaussian.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.Gaussian) },
                { DetectionMethodName.DilationImage.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.DilationImage) },
                { DetectionMethodName.ErosionImage.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ErosionImage) },
                { DetectionMethodName.MedianImage.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.MedianImage) },
                { DetectionMethodName.ThresholdTruncation.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.ThresholdTruncation) },
                { DetectionMethodName.ThresholdToZero.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.ThresholdToZero) },
                { DetectionMethodName.Threshold.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.Threshold) },
                { DetectionMethodName.ThresholdOtsu.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.ThresholdOtsu) },
                { DetectionMethodName.AdaptiveThreshold.ToString(), new Func<IImageData, double, double, IImageData>(imageAnalyzingMethods.AdaptiveThreshold) },
                { DetectionMethodName.ThresholdSigma.ToString(), new Func<IImageData, double, double, IImageData>(imageProcessor.ThresholdSigma) },
                { DetectionMethodName.AdaptiveSigmaThreshold.ToString(), new Func<IImageData, double, double, double, IImageData>(imageAnalyzingMethods.AdaptiveSigmaThreshold) },
                { DetectionMethodName.DynamicThreshold.ToString(), new Func<IImageData, int, double, double, IImageData>(imageProcessor.DynamicThreshold) },
                { DetectionMethodName.DynamicSigmaThreshold.ToString(), new Func<PFAnalysis.ImageProcessing.IImageData, int, double, double, double, PFAnalysis.ImageProcessing.IImageData>(new PFAnalysis.ImageProcessing.ImageProcessor().DynamicSigmaThreshold) },
                { DetectionMethodName.BinarizeRegion.ToString(), new Func<IImageData, IImageData>(imageProcessor.BinarizeRegion) },
                { DetectionMethodName.DilationCircle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.DilationCircle) },
                { DetectionMethodName.DilationRectangle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.DilationRectangle) },
                { DetectionMethodName.ErosionCircle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ErosionCircle) },
                { DetectionMethodName.ErosionRectangle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ErosionRectangle) },
                { DetectionMethodName.ClosingCircle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ClosingCircle) },
                { DetectionMethodName.ClosingRectangle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ClosingRectangle) },
                { DetectionMethodName.OpeningCircle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.OpeningCircle) },
                { DetectionMethodName.OpeningRectangle.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.OpeningRectangle) },
                { DetectionMethodName.FindMaximumDistance.ToString(), new Func<IImageData, double, double, IImageData>(imageAnalyzingMethods.FindMaximumDistance) },
                { DetectionMethodName.FindMaximumImage.ToString(), new Func<IImageData,IImageData,double,IImageData>(imageAnalyzingMethods.FindMaximumImage) },
                { DetectionMethodName.Skeleton3D.ToString(), new Func<IImageData,IImageData>(imageProcessor.Skeleton3D) },
                { DetectionMethodName.EndPoints3D.ToString(), new Func<IImageData,IImageData>(imageProcessor.EndPoints3D) },
                { DetectionMethodName.Junctions3D.ToString(), new Func<IImageData,IImageData>(imageProcessor.Junctions3D) },
                { DetectionMethodName.OneConnectivityPoint3D.ToString(), new Func<IImageData,IImageData>(imageProcessor.OneConnectivityPoint3D) },
                { DetectionMethodName.ThreeOrMoreConnectivityPoint3D.ToString(), new Func<IImageData,IImageData>(imageProcessor.ThreeOrMoreConnectivityPoint3D) },
                { DetectionMethodName.Pruning3D.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.Pruning3D) },
                { DetectionMethodName.DivideEachRegion.ToString(), new Func<IImageData,IImageData>(imageProcessor.DivideEachRegion) },
                { DetectionMethodName.PointLabeling.ToString(), new Func<IImageData,IImageData>(imageProcessor.PointLabeling) },
                { DetectionMethodName.EndPointLabeling.ToString(), new Func<IImageData,IImageData>(imageProcessor.EndPointLabeling) },
                { DetectionMethodName.JuncPointLabeling.ToString(), new Func<IImageData,IImageData>(imageProcessor.JuncPointLabeling) },
                { DetectionMethodName.LineLabeling.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.LineLabeling) },
                { DetectionMethodName.DilateRegion.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.DilateRegion) },
                { DetectionMethodName.ErodeRegion.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ErodeRegion) },
                { DetectionMethodName.SubRegion.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.SubRegion) },
                { DetectionMethodName.AndRegion.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.AndRegion) },
                { DetectionMethodName.ExpandRegion.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.ExpandRegion) },
                { DetectionMethodName.ExpandRegion3D.ToString(), new Func<IImageData,IImageData,bool,IImageData>(imageProcessor.ExpandRegion3D) },
                { DetectionMethodName.OrExpandRegion3D.ToString(), new Func<IImageData,IImageData,bool,IImageData>(imageProcessor.OrExpandRegion3D) },
                { DetectionMethodName.ExpandImage3D.ToString(), new Func<IImageData,IImageData,double,int,bool,IImageData>(imageProcessor.ExpandImage3D) },
                { DetectionMethodName.OrExpandImage3D.ToString(), new Func<IImageData,IImageData,double,int,bool,IImageData>(imageProcessor.OrExpandImage3D) },
                { DetectionMethodName.FillUp.ToString(), new Func<IImageData,IImageData>(imageProcessor.FillUp) },
                { DetectionMethodName.ExcludeEdge.ToString(), new Func<IImageData,IImageData>(imageProcessor.ExcludeEdge) },
                { DetectionMethodName.ConvertYCVImageToIImageData.ToString(), new Func<ImageStack<ImageLib.Images.YCVImage>,IImageData>(imageProcessor.ConvertYCVImageToIImageData) },
                { DetectionMethodName.ConvertYCVImageToIImageDataCenter.ToString(), new Func<ImageStack<ImageLib.Images.YCVImage>,IImageData>(imageProcessor.ConvertYCVImageToIImageDataCenter) },
                { DetectionMethodName.ConvertYCVImageToIImageDataMIP.ToString(), new Func<ImageStack<ImageLib.Images.YCVImage>,IImageData>(imageProcessor.ConvertYCVImageToIImageDataMIP) },
                { DetectionMethodName.ConvertYCVImageToIImageDataSum.ToString(), new Func<ImageStack<ImageLib.Images.YCVImage>,IImageData>(imageProcessor.ConvertYCVImageToIImageDataSum) },
                { DetectionMethodName.ConvertCorrectedImage.ToString(), new Func<object,IImageData>(imageAnalyzingMethods.ConvertCorrectedImage) },
                { DetectionMethodName.ConvertCorrectedImageCenter.ToString(), new Func<object,IImageData>(imageAnalyzingMethods.ConvertCorrectedImageCenter) },
                { DetectionMethodName.ConvertCorrectedImageMIP.ToString(), new Func<object,IImageData>(imageAnalyzingMethods.ConvertCorrectedImageMIP) },
                { DetectionMethodName.ConvertCorrectedImageSum.ToString(), new Func<object,IImageData>(imageAnalyzingMethods.ConvertCorrectedImageSum) },
                { DetectionMethodName.CreateIImageData.ToString(), new Func<ImageType,int,int,int,IImageData>(imageProcessor.CreateIImageData) },
                { DetectionMethodName.ReleaseIImageData.ToString(), new Action<IImageData>(imageProcessor.ReleaseIImageData) },
                { DetectionMethodName.CloneIImageData.ToString(), new Func<IImageData,IImageData>(imageProcessor.CloneIImageData) },
                { DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString(), new Func<IImageData,List<FilteredImage>>(imageProcessor.ConvertIImageDataToFilteredImageFloat) },
                { DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString(), new Func<IImageData,List<FilteredImage>>(imageProcessor.ConvertIImageDataToFilteredImageByte) },
                { DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString(), new Func<IImageData,string,int,ZTargetType,List<FilteredImage>>(imageProcessor.ConvertIImageDataToFilteredImageYRegions) },
                { DetectionMethodName.AddImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.AddImage) },
                { DetectionMethodName.AddSImage.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.AddSImage) },
                { DetectionMethodName.SubImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.SubImage) },
                { DetectionMethodName.SubSImage.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.SubSImage) },
                { DetectionMethodName.MulImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.MulImage) },
                { DetectionMethodName.MulSImage.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.MulSImage) },
                { DetectionMethodName.DivImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.DivImage) },
                { DetectionMethodName.DivSImage.ToString(), new Func<IImageData,double,IImageData>(imageProcessor.DivSImage) },
                { DetectionMethodName.OrImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.OrImage) },
                { DetectionMethodName.AndImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.AndImage) },
                { DetectionMethodName.XorImage.ToString(), new Func<IImageData,IImageData,IImageData>(imageProcessor.XorImage) },
                { DetectionMethodName.NotImage.ToString(), new Func<IImageData,IImageData>(imageProcessor.NotImage) },
                { DetectionMethodName.SizeFilter.ToString(), new Func<IImageData,Models.ModelData.Primitive.MinMax<decimal>,IImageData>(imageAnalyzingMethods.SizeFilter) },
                { DetectionMethodName.DiameterFilter.ToString(), new Func<IImageData,Models.ModelData.Primitive.MinMax<decimal>,IImageData>(imageAnalyzingMethods.DiameterFilter) },
                { DetectionMethodName.RoundnessFilter.ToString(), new Func<IImageData,Models.ModelData.Primitive.MinMax<decimal>,IImageData>(imageAnalyzingMethods.RoundnessFilter) },
                { DetectionMethodName.MeanIntensityFilter.ToString(), new Func<IImageData,IImageData,Models.ModelData.Primitive.MinMax<decimal>,IImageData>(imageAnalyzingMethods.MeanIntensityFilter) },
                { DetectionMethodName.ROIFilter.ToString(), new Func<IImageData,double,IImageData>(imageAnalyzingMethods.ROIFilter) },

                { LinkMethodName.CreateLinkTrees.ToString(), new Func<IImageData, LinkTree, Dictionary<string, List<int>>, Dictionary<string, string>,  LinkTrees>(imageProcessor.CreateLinkTrees) },
                { LinkMethodName.Include.ToString(), new Func<IImageData,IImageData,string,IImageData>(imageProcessor.Include) },
                { LinkMethodName.IncludeToMany.ToString(), new Func<IImageData,IImageData,string,IImageData>(imageProcessor.IncludeToMany) },
                { LinkMethodName.Neighbor.ToString(), new Func<IImageData,IImageData,string,int,IImageData>(imageProcessor.Neighbor) },
                { LinkMethodName.NeighborToMany.ToString(), new Func<IImageData,IImageData,string,int,IImageData>(imageProcessor.NeighborToMany) },

                { FeatureMethodName.Area.ToString(), new Func<IImageData,double[]>(imageProcessor.GetArea) },
                { FeatureMethodName.Volume.ToString(), new Func<IImageData,double[]>(imageProcessor.GetVolume) },
                { FeatureMethodName.CentroidX.ToString(), new Func<IImageData,double[]>(imageProcessor.GetCentroidX) },
                { FeatureMethodName.CentroidY.ToString(), new Func<IImageData,double[]>(imageProcessor.GetCentroidY) },
                { FeatureMethodName.CentroidZ.ToString(), new Func<IImageData,double[]>(imageProcessor.GetCentroidZ) },
                { FeatureMethodName.CentroidWellX.ToString(), new Func<IImageData,ImageLib.Images.ImageDescription,double[]>(imageAnalyzingMethods.GetCentroidWellX) },
                { FeatureMethodName.CentroidWellY.ToString(), new Func<IImageData,ImageLib.Images.ImageDescription,double[]>(imageAnalyzingMethods.GetCentroidWellY) },
                { FeatureMethodName.MinX.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMinX) },
                { FeatureMethodName.MinY.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMinY) },
                { FeatureMethodName.MinZ.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMinZ) },
                { FeatureMethodName.MaxX.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMaxX) },
                { FeatureMethodName.MaxY.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMaxY) },
                { FeatureMethodName.MaxZ.ToString(), new Func<IImageData,double[]>(imageProcessor.GetMaxZ) },
                { FeatureMethodName.Diameter.ToString(), new Func<IImageData,double[]>(imageProcessor.GetDiameter) },
                { FeatureMethodName.Contlength.ToString(), new Func<IImageData,double[]>(imageProcessor.GetContlength) },
                { FeatureMethodName.Lateralarea.ToString(), new Func<IImageData,double[]>(imageProcessor.GetLateralarea) },
                { FeatureMethodName.Surfacearea.ToString(), new Func<IImageData,double[]>(imageProcessor.GetSurfacearea) },
                { FeatureMethodName.Circularity.ToString(), new Func<IImageData,double[]>(imageProcessor.GetCircularity) },
                { FeatureMethodName.Sphericity.ToString(), new Func<IImageData,double[]>(imageProcessor.GetSphericity) },
                { FeatureMethodName.SkeletonLength.ToString(), new Func<IImageData,double[]>(imageProcessor.GetSkeletonLength) },
                { FeatureMethodName.JunctionCount.ToString(), new Func<IImageData,double[]>(imageProcessor.GetJunctionCount) },
                { FeatureMethodName.BranchCount.ToString(), new Func<IImageData,double[]>(imageProcessor.GetBranchCount) },
                { FeatureMethodName.TotalIntensity.ToString(), new Func<IImageData,IImageData,double[]>(imageAnalyzingMethods.GetTotalIntensity) },
                { FeatureMethodName.MeanIntensity.ToString(), new Func<IImageData,IImageData,double[]>(imageAnalyzingMethods.GetMeanIntensity) },
                { FeatureMethodName.SdvIntensity.ToString(), new Func<IImageData,IImageData,double[]>(imageProcessor.GetSdvIntensity) },
                { FeatureMethodName.MinIntensity.ToString(), new Func<IImageData,IImageData,double[]>(imageAnalyzingMethods.GetMinIntensity) },
                { FeatureMethodName.MaxIntensity.ToString(), new Func<IImageData,IImageData,double[]>(imageAnalyzingMethods.GetMaxIntensity) },
                { FeatureMethodName.Count.ToString(), new Func<IImageData,int>(imageProcessor.GetCount) },
                { FeatureMethodName.LinkedSort.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedSort) },
                { FeatureMethodName.LinkedCount.ToString(), new Func<LinkTrees,string,int[]>(imageProcessor.LinkedCount) },
                { FeatureMethodName.LinkedAverage.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedAverage) },
                { FeatureMethodName.LinkedSum.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedSum) },
                { FeatureMethodName.LinkedMin.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedMin) },
                { FeatureMethodName.LinkedMax.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedMax) },
                { FeatureMethodName.LinkedSD.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedSD) },
                { FeatureMethodName.LinkedMedian.ToString(), new Func<LinkTrees,string,double[],double[]>(imageProcessor.LinkedMedian) }
            };
        }

    }
}
