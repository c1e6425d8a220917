namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    using Welbetor.LS.PFAnalysis.ImageProcessing;
    using Welbetor.LS.PFAnalysis.Model;

    /// <summary>
	/// DetectionMethodName
	/// </summary>
	public enum DetectionMethodName
    {
        /// <summary>
        /// Nuclear
        /// </summary>
        Nuclear,
        /// <summary>
        /// Cell
        /// </summary>
        Cell,
        /// <summary>
        /// Granule
        /// </summary>
        Granule,
        /// <summary>
        /// Neurite
        /// </summary>
        Neurite,
        /// <summary>
        /// Filament
        /// </summary>
        Filament,
        /// <summary>
        /// PseudoCell
        /// </summary>
        PseudoCell,
        /// <summary>
        /// PseudoMembrane
        /// </summary>
        PseudoMembrane,
        /// <summary>
        /// Grid
        /// </summary>
        Grid,
        /// <summary>
        /// MeanImage
        /// </summary>
        MeanImage,
        /// <summary>
        /// Sobel Filter
        /// </summary>
        Sobel,
        /// <summary>
        /// Laplacian Filter
        /// </summary>
        Laplace,
        /// <summary>
        /// Gaussian
        /// </summary>
        Gaussian,
        /// <summary>
        /// Dilation image
        /// </summary>
        DilationImage,
        /// <summary>
        /// Erosion image
        /// </summary>
        ErosionImage,
        /// <summary>
        /// Median image
        /// </summary>
        MedianImage,
        /// <summary>
        /// Threshold truncation
        /// </summary>
        ThresholdTruncation,
        /// <summary>
        /// Threshold to zero
        /// </summary>
        ThresholdToZero,
        /// <summary>
        /// Cell Center Emphasizing
        /// </summary>
        CellCenterEmphasizing,
        /// <summary>
        /// peak using region
        /// </summary>
        PeakEnergy,
        /// <summary>
        /// hole using region
        /// </summary>
        HoleEnergy,
        /// <summary>
        /// ridge using energy
        /// </summary>
        RidgeEnergy,
        /// <summary>
        /// valley using region
        /// </summary>
        ValleyEnergy,
        /// <summary>
        /// edge using region
        /// </summary>
        EdgeEnergy,
        /// <summary>
        /// saddle using region
        /// </summary>
        SaddleEnergy,
        /// <summary>
        /// MLExtraction
        /// </summary>
        MachineLearning = 32,
        /// <summary>
        /// Extraction
        /// </summary>
        ExtractionImage,
        /// <summary>
        /// DualExtraction
        /// </summary>
        DualExtractionImage,
        /// <summary>
        /// DeepAreaFinder
        /// </summary>
        DeepAreaFinder = 166,
        /// <summary>
        /// Threshold 
        /// </summary>
        Threshold = 35,
        /// <summary>
        /// ThresholdOtsu
        /// </summary>
        ThresholdOtsu,
        /// <summary>
        /// ThresholdSigma
        /// </summary>
        ThresholdSigma,
        /// <summary>
        /// AdaptiveThreshold
        /// </summary>
        AdaptiveThreshold,
        /// <summary>
        /// AdaptiveSigmaThreshold
        /// </summary>
        AdaptiveSigmaThreshold,
        /// <summary>
        /// DynamicThreshold
        /// </summary>
        DynamicThreshold,
        /// <summary>
        /// DynamicSigmaThreshold
        /// </summary>
        DynamicSigmaThreshold,
        /// <summary>
        /// BinarizeRegion
        /// </summary>
        BinarizeRegion,
        /// <summary>
        /// DilationCircle
        /// </summary>
        DilationCircle,
        /// <summary>
        /// DilationRectangle
        /// </summary>
        DilationRectangle,
        /// <summary>
        /// ErosionCircle
        /// </summary>
        ErosionCircle,
        /// <summary>
        /// ErosionRectangle
        /// </summary>
        ErosionRectangle,
        /// <summary>
        /// ClosingCircle
        /// </summary>
        ClosingCircle,
        /// <summary>
        /// ClosingRectangle
        /// </summary>
        ClosingRectangle,
        /// <summary>
        /// OpeningCircle
        /// </summary>
        OpeningCircle,
        /// <summary>
        /// OpeningRectangle
        /// </summary>
        OpeningRectangle,
        /// <summary>
        /// FindMaximumDistance
        /// </summary>
        FindMaximumDistance,
        /// <summary>
        /// FindMaximumImage
        /// </summary>
        FindMaximumImage,

        // 3D Morphological Algorithms

        /// <summary>
        /// Skeleton3D
        /// </summary>
        Skeleton3D = 57,
        /// <summary>
        /// Pruning3D
        /// </summary>
        Pruning3D,

        // 3D Labeling

        /// <summary>
        /// Labeling
        /// </summary>
        Labeling,
        /// <summary>
        /// EndPointLabeling
        /// </summary>
        EndPointLabeling = 61,
        /// <summary>
        /// JuncPointLabeling
        /// </summary>
        JuncPointLabeling,
        /// <summary>
        /// LineLabeling
        /// </summary>
        LineLabeling = 60,

        /// <summary>
        /// CreateRegionManually
        /// </summary>
        CreateRegionManually = 63,

        /// <summary>
        /// DeepCellDetector
        /// </summary>
        DeepCellDetector = 168,

        /// <summary>
        /// GridWholeLabeling
        /// </summary>
        GridWholeLabeling,

        /// <summary>
        /// GridTileLabeling
        /// </summary>
        GridTileLabeling,

        /// <summary>
        /// DilateRegion
        /// </summary>
        DilateRegion = 64,
        /// <summary>
        /// ErodeRegion
        /// </summary>
        ErodeRegion,
        /// <summary>
        /// SubRegion
        /// </summary>
        SubRegion = 67,
        /// <summary>
        /// AndRegion
        /// </summary>
        AndRegion = 66,

        /// <summary>
        /// ExpandRegion3D
        /// </summary>
        ExpandRegion3D = 68,
        /// <summary>
        /// OrExpandRegion3D
        /// </summary>
        OrExpandRegion3D,
        /// <summary>
        /// ExpandImage3D
        /// </summary>
        ExpandImage3D,
        /// <summary>
        /// OrExpandImage3D
        /// </summary>
        OrExpandImage3D,
        /// <summary>
        /// ExpandDistanceImage3D
        /// </summary>
        ExpandDistanceImage3D,
        /// <summary>
        /// FillUp
        /// </summary>
        FillUp,
        /// <summary>
        /// ExcludeEdgeRegion
        /// </summary>
        ExcludeEdgeRegion,
        /// <summary>
        /// ROIFilter
        /// </summary>
        ROIFilter = 112,
        /// <summary>
        /// SegmentRegion
        /// </summary>
        SegmentRegion,
        /// <summary>
        /// SegmentRegionMorphologically
        /// </summary>
        SegmentRegionMorphologically,

        /// <summary>
        /// ConvertImageStackToIImageData
        /// </summary>
        ConvertImageStackToIImageData = 119,
        /// <summary>
        /// ReleaseIImageData
        /// </summary>
        ReleaseIImageData,
        /// <summary>
        /// ConvertIImageDataToImageStackF32
        /// </summary>
        ConvertIImageDataToImageStackF32,
        /// <summary>
        /// ConvertIImageDataToImageStackU8
        /// </summary>
        ConvertIImageDataToImageStackU8,
        /// <summary>
        /// ConvertIImageDataToYRegions
        /// </summary>
        ConvertIImageDataToYRegions,

        /// <summary>
        /// Members without an explicit value take the previous value plus one, so AddImage through
        /// DivSImage are 24 to 31. These fill the gap between SaddleEnergy (23) and MachineLearning
        /// (32). Inserting a member anywhere in this enum shifts the numbers of every implicit
        /// member after it.
        /// </summary>
        AddImage = 24,
        AddSImage,
        SubImage,
        SubSImage,
        MulImage,
        MulSImage,
        DivImage,
        DivSImage,

        /// <summary>
        /// OrImage through NotImage are 53 to 56. They sit right after FindMaximumImage (52) and
        /// before Skeleton3D (57), so adding a member here would collide with Skeleton3D.
        /// </summary>
        OrImage = 53,
        AndImage,
        XorImage,
        NotImage,

        /// <summary>
        /// SizeFilter through MeanSaddleScoreFilter run from 75 to 111. This block ends just below
        /// ROIFilter (112), so appending a member here would give it the value 112.
        /// </summary>
        SizeFilter = 75,
        /// <summary>
        /// The filter order matches the measured quantities in the order they are listed.
        /// Reordering these members changes their numbers.
        /// </summary>
        CentroidXFilter,
        CentroidYFilter,
        CentroidZFilter,
        CentroidWellXFilter,
        CentroidWellYFilter,
        MinXFilter,
        MaxXFilter,
        MinYFilter,
        MaxYFilter,
        MinZFilter,
        MaxZFilter,
        DiameterFilter,
        SurfaceareaFilter,
        RoundnessFilter,
        SkeletonLengthFilter,
        JunctionCountFilter,
        BranchCountFilter,
        CompactnessFilter,
        AnisometryFilter,
        TotalIntensityFilter,
        MeanIntensityFilter,
        SdvIntensityFilter,
        MinIntensityFilter,
        MaxIntensityFilter,
        TotalPeakScoreFilter,
        TotalHoleScoreFilter,
        TotalRidgeScoreFilter,
        TotalValleyScoreFilter,
        TotalEdgeScoreFilter,
        TotalSaddleScoreFilter,
        MeanPeakScoreFilter,
        MeanHoleScoreFilter,
        MeanRidgeScoreFilter,
        MeanValleyScoreFilter,
        MeanEdgeScoreFilter,
        MeanSaddleScoreFilter
    }

    /// <summary>
	/// LinkMethodName
	/// </summary>
	public enum LinkMethodName
    {
        /// <summary>
        /// These values (115 to 118, 124, 125) fill numbers that DetectionMethodName leaves free
        /// between SegmentRegionMorphologically (114), ConvertImageStackToIImageData (119) and
        /// ConvertIImageDataToYRegions (123). Across both enums, no two members share a value.
        /// </summary>
        CreateLinkTrees = 124,
        /// <summary>
        /// Include and Neighbor are interleaved with their ToMany variants by value: Include is
        /// 115, Neighbor 116, IncludeToMany 117 and NeighborToMany 118.
        /// </summary>
        Include = 115,
        IncludeToMany = 117,
        Neighbor = 116,
        NeighborToMany = 118,
        InitializeLinkParameter = 125
    }
    /// <summary>
	/// FeatureMethodName
	/// </summary>
	public enum FeatureMethodName
    {
        /// <summary>
        /// Area through CentroidWellY are 27 to 33, and MinX follows implicitly as 34. Values in
        /// this enum overlap with DetectionMethodName numbers, so the two enums number
        /// independently.
        /// </summary>
        Area = 27,
        Volume,
        CentroidX,
        CentroidY,
        CentroidZ,
        CentroidWellX,
        CentroidWellY,
        MinX,
        /// <summary>
        /// The Min and Max members alternate by value: MinX is 34, MaxX 35, MinY 36, MaxY 37, MinZ
        /// 38 and MaxZ 39. Declaration order does not follow numeric order here.
        /// </summary>
        MinY = 36,
        MinZ = 38,
        MaxX = 35,
        MaxY = 37,
        MaxZ = 39,
        /// <summary>
        /// Diameter is 4. Contlength restarts at 40, so Lateralarea through Sphericity are 41 to
        /// 44.
        /// </summary>
        Diameter = 4,
        Contlength = 40,
        Lateralarea,
        Surfacearea,
        Circularity,
        Sphericity,
        /// <summary>
        /// SkeletonLength is 7, and the members after it continue implicitly, so MaxIntensity ends
        /// at 14. This lets TotalPeakEnergyScore start at 15 without a clash.
        /// </summary>
        SkeletonLength = 7,
        JunctionCount,
        BranchCount,
        TotalIntensity,
        MeanIntensity,
        SdvIntensity,
        MinIntensity,
        MaxIntensity,
        Count = 58,
        /// <summary>
        /// TotalPeakEnergyScore through MeanSaddleEnergyScore are 15 to 26, which leaves Area at 27
        /// free of collision.
        /// </summary>
        TotalPeakEnergyScore = 15,
        TotalHoleEnergyScore,
        TotalRidgeEnergyScore,
        TotalValleyEnergyScore,
        TotalEdgeEnergyScore,
        TotalSaddleEnergyScore,
        MeanPeakEnergyScore,
        MeanHoleEnergyScore,
        MeanRidgeEnergyScore,
        MeanValleyEnergyScore,
        MeanEdgeEnergyScore,
        MeanSaddleEnergyScore,
        Compactness = 45,
        Anisometry,
        /// <summary>
        /// LinkedSort through LinkedMedian are 59 to 67, and the Original intensity members
        /// continue from 68 to 72. Count (58) sits directly before this block.
        /// </summary>
        LinkedSort = 59,
        LinkedSplit,
        LinkedCount,
        LinkedAverage,
        LinkedSum,
        LinkedMin,
        LinkedMax,
        LinkedSD,
        LinkedMedian,
        TotalIntensityOriginal,
        MeanIntensityOriginal,
        SdvIntensityOriginal,
        MinIntensityOriginal,
        MaxIntensityOriginal
    }
    /// <summary>
	/// GateMethodName
	/// </summary>
	public enum GateMethodName
    {
        /// <summary>
        /// No member has the value 0, so a default-initialized GateMethodName holds a value that is
        /// not any named gate.
        /// </summary>
        Linear = 1,
        /// <summary>
        /// Quadtree is set explicitly to 2. QuadtreeWithHinge through DeepImage then follow as 3 to
        /// 10.
        /// </summary>
        Quadtree = 2,
        QuadtreeWithHinge,
        Polygon,
        Rectangle,
        Ellipse,
        LogicGate,
        MLFeature,
        MLImage,
        DeepImage
    }

    /// <summary>
    /// IExpression
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// exec function
        /// </summary>
        /// <param name="dataCount">data count</param>
        /// <param name="parameter">parameter</param>
        /// <returns>result</returns>
        double[] Exec(int dataCount, object[] parameter);
    }

    public interface IClassifierParameterD2
    {
        /// <summary>
        /// This interface exposes read-only settings. Every member has only a getter, so
        /// implementers supply the values.
        /// </summary>
        bool IsTrainMode { get; }
        string Src { get; }
        string Src2 { get; }
        string Src3 { get; }
        KeyDataList Method { get; }
        /// <summary>
        /// The range is expressed in decimal, unlike the double-typed sizes and ratios below.
        /// </summary>
        MinMax<decimal> Range { get; }
        double CellDiameter { get; }
        int PickupNumber { get; }
        int PickupNumber2 { get; }
        double ExpandGrayOffset { get; }
        DeepParameter DeepParameter { get; }
        DeepParameter ExpandDeepParameter { get; }
        KeyDataList DivisionMode { get; }
        int Iteration { get; }
        bool IsExcludeEdge { get; }
        string SoureName { get; }
        double RemoveNoiseMask { get; }
        double SmoothMask { get; }
        double ExpandCenterSize { get; }
        double SplitRatio { get; }
        double DivisionSize { get; }
        string ReferenceRegion { get; }
        bool IsExclusiveOfReferenceRegion { get; }
    }

    public interface IUpdateObjectDicAction
    {
        /// <summary>
        /// The dictionary is passed by ref, so an implementation may replace the caller's
        /// dictionary instance, not just change its entries.
        /// </summary>
        void Execution(ref System.Collections.Generic.Dictionary<string, object> objectDic);
    }

    public interface IImageProcessorAction : IUpdateObjectDicAction
    {
        /// <summary>
        /// The delegate is untyped, so its signature is not checked at compile time. A mismatch
        /// surfaces only when it is invoked dynamically.
        /// </summary>
        System.Delegate Function { get; set; }
    }

    public interface IFeatureDBAction
    {
        Welbetor.LS.PFAnalysis.DBManager.FeatureDB DB { get; set; }
        /// <summary>
        /// Unlike IUpdateObjectDicAction.Execution, this overload takes the dictionary by value, so
        /// the caller's reference cannot be replaced.
        /// </summary>
        void Execution(System.Collections.Generic.Dictionary<string, object> objectDic);
    }
}
