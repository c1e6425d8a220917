namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析メソッド名
    /// </summary>
    public enum AnalysisMethodName
    {
        /// <summary>
        /// 核
        /// </summary>
        Nuclear,
        /// <summary>
        /// 細胞
        /// </summary>
        Cell,
        /// <summary>
        /// 顆粒
        /// </summary>
        Granule,
        /// <summary>
        /// 神経突起
        /// </summary>
        Neurite,
        /// <summary>
        /// フィラメント
        /// </summary>
        Filament,
        /// <summary>
        /// 擬似細胞
        /// </summary>
        PseudoCell,
        /// <summary>
        /// 擬似細胞膜
        /// </summary>
        PseudoMembrane,
        /// <summary>
        /// 格子
        /// </summary>
        Grid,
        /// <summary>
        /// 均等化
        /// </summary>
        MeanImage,
        /// <summary>
        /// (Obsolete) sobel filter
        /// </summary>
        Sobel,
        /// <summary>
        /// ラプラス
        /// </summary>
        Laplace,
        /// <summary>
        /// ガウス
        /// </summary>
        Gaussian,
        /// <summary>
        /// 膨張
        /// </summary>
        DilationImage,
        /// <summary>
        /// 収縮
        /// </summary>
        ErosionImage,
        /// <summary>
        /// メディアン
        /// </summary>
        MedianImage,
        /// <summary>
        /// 閾値切り詰め
        /// </summary>
        ThresholdTruncation,
        /// <summary>
        /// 閾値以下ゼロ限定
        /// </summary>
        ThresholdToZero,
        /// <summary>
        /// (Obsolete) 細胞中心（体積中央）強調
        /// </summary>
        CellCenterEmphasizing,
        /// <summary>
        /// (Obsolete) 極点検出率
        /// </summary>
        PeakEnergy,
        /// <summary>
        /// (Obsolete) 穴点検出率
        /// </summary>
        HoleEnergy,
        /// <summary>
        /// (Obsolete) 稜線検出率
        /// </summary>
        RidgeEnergy,
        /// <summary>
        /// (Obsolete) 谷線検出率
        /// </summary>
        ValleyEnergy,
        /// <summary>
        /// (Obsolete) 変化辺検出率
        /// </summary>
        EdgeEnergy,
        /// <summary>
        /// (Obsolete) 鞍点検出率
        /// </summary>
        SaddleEnergy,
        /// <summary>
        /// 加算(2入力,同画像サイズ)
        /// </summary>
        AddImage,
        /// <summary>
        /// 加算(定数)
        /// </summary>
        AddSImage,
        /// <summary>
        /// 減算(2入力,同画像サイズ)
        /// </summary>
        SubImage,
        /// <summary>
        /// 減算(定数)
        /// </summary>
        SubSImage,
        /// <summary>
        /// 乗算(2入力,同画像サイズ)
        /// </summary>
        MulImage,
        /// <summary>
        /// 乗算(定数)
        /// </summary>
        MulSImage,
        /// <summary>
        /// 除算(2入力,同画像サイズ)
        /// </summary>
        DivImage,
        /// <summary>
        /// 除算(定数)
        /// </summary>
        DivSImage,
        /// <summary>
        /// 機械学習
        /// </summary>
        MachineLearning,
        /// <summary>
        /// 抜き出し
        /// </summary>
        ExtractionImage,
        /// <summary>
        /// 二重抜き出し
        /// </summary>
        DualExtractionImage,
        /// <summary>
        /// しきい値
        /// </summary>
        Threshold,
        /// <summary>
        /// 大津の手法
        /// </summary>
        ThresholdOtsu,
        /// <summary>
        /// シグマベース
        /// </summary>
        ThresholdSigma,
        /// <summary>
        /// しきい値(Adaptive)
        /// </summary>
        AdaptiveThreshold,
        /// <summary>
        /// シグマベース(Adaptive)
        /// </summary>
        AdaptiveSigmaThreshold,
        /// <summary>
        /// しきい値(Dynamic)
        /// </summary>
        DynamicThreshold,
        /// <summary>
        /// シグマベース(Dynamic)
        /// </summary>
        DynamicSigmaThreshold,
        /// <summary>
        /// 選択したリージョンを二値化
        /// </summary>
        BinarizeRegion,
        /// <summary>
        /// 庄力膨張(円)
        /// </summary>
        DilationCircle,
        /// <summary>
        /// 庄力膨張(矩形)
        /// </summary>
        DilationRectangle,
        /// <summary>
        /// 庄力収縮(円)
        /// </summary>
        ErosionCircle,
        /// <summary>
        /// 庄力収縮(矩形)
        /// </summary>
        ErosionRectangle,
        /// <summary>
        /// クロージング(円)
        /// </summary>
        ClosingCircle,
        /// <summary>
        /// クロージング(矩形)
        /// </summary>
        ClosingRectangle,
        /// <summary>
        /// オープニング(円)
        /// </summary>
        OpeningCircle,
        /// <summary>
        /// オープニング(矩形)
        /// </summary>
        OpeningRectangle,
        /// <summary>
        /// 最大距離画像に変換
        /// </summary>
        FindMaximumDistance,

        /// <summary>
        /// 画像を最大化
        /// </summary>
        FindMaximumImage,
        /// <summary>
        /// ORバイナリ(二値化ST)
        /// </summary>
        OrImage,
        /// <summary>
        /// ANDバイナリ(二値化ST)
        /// </summary>
        AndImage,
        /// <summary>
        /// XORバイナリ(二値化ST)
        /// </summary>
        XorImage,
        /// <summary>
        /// NOTバイナリ(二値化ST)
        /// </summary>
        NotImage,
        /// <summary>
        /// 骨格化
        /// </summary>
        Skeleton3D,
        /// <summary>
        /// 剪定処理
        /// </summary>
        Pruning3D,
        /// <summary>
        /// ラベル付け
        /// </summary>
        Labeling,
        /// <summary>
        /// 接続線にラベル
        /// </summary>
        LineLabeling,
        /// <summary>
        /// 端点にラベル
        /// </summary>
        EndPointLabeling,
        /// <summary>
        /// 分岐点にラベル
        /// </summary>
        JuncPointLabeling,
        /// <summary>
        /// 手動でリージョンを作成
        /// </summary>
        CreateRegionManually,
        /// <summary>
        /// 各オブジェクトを膨張
        /// </summary>
        DilateRegion,
        /// <summary>
        /// 各オブジェクトを収縮
        /// </summary>
        ErodeRegion,
        /// <summary>
        /// リージョンのAND
        /// </summary>
        AndRegion,
        /// <summary>
        /// リージョンの減算
        /// </summary>
        SubRegion,
        /// <summary>
        /// 指定領域(ST)を3D拡張
        /// </summary>
        ExpandRegion3D,
        /// <summary>
        /// 指定領域(ST)をORで3D拡張
        /// </summary>
        OrExpandRegion3D,
        /// <summary>
        /// 画像を3D拡張
        /// </summary>
        ExpandImage3D,
        /// <summary>
        /// 画像をORで3D拡張
        /// </summary>
        OrExpandImage3D,
        /// <summary>
        /// 距離画像を3D拡張
        /// </summary>
        ExpandDistanceImage3D,
        /// <summary>
        /// フィルアップ
        /// </summary>
        FillUp,
        /// <summary>
        /// エッジをはみ出ているオブジェクトのリージョンを削除
        /// </summary>
        ExcludeEdgeRegion,
        /// <summary>
        /// オブジェクトのフィルタ(体積)
        /// </summary>
        SizeFilter,
        /// <summary>
        /// オブジェクトのフィルタ(重心X)
        /// </summary>
        CentroidXFilter,
        /// <summary>
        /// オブジェクトのフィルタ(重心Y)
        /// </summary>
        CentroidYFilter,
        /// <summary>
        /// オブジェクトのフィルタ(重心Z)
        /// </summary>
        CentroidZFilter,
        /// <summary>
        /// オブジェクトのフィルタ(WellX)
        /// </summary>
        CentroidWellXFilter,
        /// <summary>
        /// オブジェクトのフィルタ(WellY)
        /// </summary>
        CentroidWellYFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点X)
        /// </summary>
        MinXFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点X)
        /// </summary>
        MaxXFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点Y)
        /// </summary>
        MinYFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点Y)
        /// </summary>
        MaxYFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点Z)
        /// </summary>
        MinZFilter,
        /// <summary>
        /// オブジェクトのフィルタ(代表点Z)
        /// </summary>
        MaxZFilter,
        /// <summary>
        /// オブジェクトのフィルタ(直径)
        /// </summary>
        DiameterFilter,
        /// <summary>
        /// オブジェクトのフィルタ(表面積)
        /// </summary>
        SurfaceareaFilter,
        /// <summary>
        /// オブジェクトのフィルタ(真円度)
        /// </summary>
        RoundnessFilter,
        /// <summary>
        /// オブジェクトのフィルタ(骨格長)
        /// </summary>
        SkeletonLengthFilter,
        /// <summary>
        /// オブジェクトのフィルタ(節点数)
        /// </summary>
        JunctionCountFilter,
        /// <summary>
        /// オブジェクトのフィルタ(枝数)
        /// </summary>
        BranchCountFilter,
        /// <summary>
        /// オブジェクトのフィルタ(コンパクト度)
        /// </summary>
        CompactnessFilter,
        /// <summary>
        /// オブジェクトのフィルタ(伸長度)
        /// </summary>
        AnisometryFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度積算)
        /// </summary>
        TotalIntensityFilter,
        /// <summary>
        /// オブジェクトのフィルタ(平均輝度)
        /// </summary>
        MeanIntensityFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度SD)
        /// </summary>
        SdvIntensityFilter,
        /// <summary>
        /// オブジェクトのフィルタ(最低輝度値)
        /// </summary>
        MinIntensityFilter,
        /// <summary>
        /// オブジェクトのフィルタ(最高輝度値)
        /// </summary>
        MaxIntensityFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ極点検出率)
        /// </summary>
        TotalPeakScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ穴点検出率)
        /// </summary>
        TotalHoleScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ稜線検出率)
        /// </summary>
        TotalRidgeScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ谷線検出率)
        /// </summary>
        TotalValleyScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ辺検出率)
        /// </summary>
        TotalEdgeScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(輝度グラジ鞍点検出率)
        /// </summary>
        TotalSaddleScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均極点検出率)
        /// </summary>
        MeanPeakScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均穴点検出率)
        /// </summary>
        MeanHoleScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均稜線検出率)
        /// </summary>
        MeanRidgeScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均谷線検出率)
        /// </summary>
        MeanValleyScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均辺検出率)
        /// </summary>
        MeanEdgeScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(グラジ画像平均鞍点検出率)
        /// </summary>
        MeanSaddleScoreFilter,
        /// <summary>
        /// オブジェクトのフィルタ(ROI)
        /// </summary>
        ROIFilter,
        /// <summary>
        /// 条件を満たしたオブジェクトの集中度
        /// </summary>
        SegmentRegion,
        /// <summary>
        /// 条件を満たしたオブジェクトのモルフォロジー集中度
        /// </summary>
        SegmentRegionMorphologically,
        /// <summary>
        /// 含有関係
        /// </summary>
        Include,
        /// <summary>
        /// 隣接関係
        /// </summary>
        Neighbor,
        /// <summary>
        /// 群全体と比較した含有関係
        /// </summary>
        IncludeToMany,
        /// <summary>
        /// 群全体と比較した隣接関係
        /// </summary>
        NeighborToMany,
        /// <summary>
        /// 変換(画像ST->IImageData)
        /// </summary>
        ConvertImageStackToIImageData,
        /// <summary>
        /// 開放(IImageData)
        /// </summary>
        ReleaseIImageData,
        /// <summary>
        /// 変換(IImageData->画像ST(F32))
        /// </summary>
        ConvertIImageDataToImageStackF32,
        /// <summary>
        /// 変換(IImageData->画像ST(U8))
        /// </summary>
        ConvertIImageDataToImageStackU8,
        /// <summary>
        /// 変換(IImageData->リージョン)
        /// </summary>
        ConvertIImageDataToYRegions,
        /// <summary>
        /// 追跡木構築
        /// </summary>
        CreateLinkTrees,
        /// <summary>
        /// 追跡パラメータ初期化
        /// </summary>
        InitializeLinkParameter,
        /// <summary>
        /// 面積
        /// </summary>
        Area,
        /// <summary>
        /// 体積
        /// </summary>
        Volume,
        /// <summary>
        /// These feature names repeat names from AnalysisFeatureType, but their integer values are
        /// different here, so convert between the two enums by name, not by number.
        /// </summary>
        CentroidX,
        CentroidY,
        CentroidZ,
        CentroidWellX,
        CentroidWellY,
        MinX,
        MaxX,
        MinY,
        MaxY,
        MinZ,
        MaxZ,
        Diameter,
        Contlength,
        Surfacearea,
        Circularity,
        Sphericity,
        SkeletonLength,
        JunctionCount,
        BranchCount,
        Compactness,
        Anisometry,
        TotalIntensityOriginal,
        MeanIntensityOriginal,
        SdvIntensityOriginal,
        MinIntensityOriginal,
        MaxIntensityOriginal,
        TotalPeakEnergyScore,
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
        //DeepLearning
        DeepAreaFinder,
        DeepSegmentRegion,
        DeepCellDetector,
        //Grid analysis
        GridWholeLabeling,
        GridTileLabeling,
        DeepLearningAlgorithm,
        CellClassifier,
        MorphologyMinus,
        DeepCellFinderArea,
        Subtraction,
        OtsuThreshold,
        BitWiseNot,
        BitWiseAnd,
        PixelRange,
        DualPixelRange,
        Binarize,
        Skeletonization,
        ExpandRegion,
        ExpandDistanceImage,
        ExcludeEdge,
        FilamentExtraction,
        GranuleClassifier,
        HistogramAbstraction,
        DetectionImageProcessing,
        NuclearClassifier,
        Feature_AreaPolygon,
        FilterRegion_AreaPolygon,
        Feature_Perimeter,
        FilterRegion_Perimeter,
        Feature_Area,
        FilterRegion_Area,
        Feature_CentroidX,
        FilterRegion_CentroidX,
        Feature_CentroidY,
        FilterRegion_CentroidY,
        Feature_FeretLongAxis,
        FilterRegion_FeretLongAxis,
        Feature_FeretShortAxis,
        FilterRegion_FeretShortAxis,
        Feature_FeretAngle,
        FilterRegion_FeretAngle,
        Feature_FeretMaxDiameter,
        FilterRegion_FeretMaxDiameter,
        Feature_FeretMaxDiameterAngle,
        FilterRegion_FeretMaxDiameterAngle,
        Feature_FeretMinDiameter,
        FilterRegion_FeretMinDiameter,
        Feature_FeretMinDiameterAngle,
        FilterRegion_FeretMinDiameterAngle,
        Feature_EllipticityLongAxis,
        FilterRegion_EllipticityLongAxis,
        Feature_EllipticityShortAxis,
        FilterRegion_EllipticityShortAxis,
        Feature_EllipticityAngle,
        FilterRegion_EllipticityAngle,
        Feature_SortComponentIndex,
        FilterRegion_SortComponentIndex,
        Feature_SortBinarySequential,
        FilterRegion_SortBinarySequential,
        Feature_SortBinaryRandom,
        FilterRegion_SortBinaryRandom,
        Feature_SortValue,
        FilterRegion_SortValue,
        Feature_SortBinaryValue,
        FilterRegion_SortBinaryValue,
        Feature_SortAcceptedLargeValue,
        FilterRegion_SortAcceptedLargeValue,
        Feature_SortAcceptedSmallValue,
        FilterRegion_SortAcceptedSmallValue,
        Feature_MaxX,
        FilterRegion_MaxX,
        Feature_MinX,
        FilterRegion_MinX,
        Feature_MaxY,
        FilterRegion_MaxY,
        Feature_MinY,
        FilterRegion_MinY,
        Feature_MaxZ,
        FilterRegion_MaxZ,
        Feature_MinZ,
        FilterRegion_MinZ,
        Feature_MaxValue,
        FilterRegion_MaxValue,
        Feature_MinValue,
        FilterRegion_MinValue,
        Feature_MeanValue,
        FilterRegion_MeanValue,
        Feature_StdDev,
        FilterRegion_StdDev,
        Feature_VolumePerCompnent,
        FilterRegion_VolumePerCompnent,
        Feature_TotalVolume,
        FilterRegion_TotalVolume,
        Feature_SortAndSelectDistance,
        FilterRegion_SortAndSelectDistance,
        Feature_MaxDistanceBetween3Pixels,
        FilterRegion_MaxDistanceBetween3Pixels,
        Feature_MinDistanceBetween3Pixels,
        FilterRegion_MinDistanceBetween3Pixels,
        FilterRegion_SortAndSelectDistance3D,
        FilterRegion_MaxDistanceBetween3Pixels3D,
        FilterRegion_MinDistanceBetween3Pixels3D,
        CommonSpecial_Expand0_static,
        CommonSpecial_Expand1_static,
        CreateMask,
        Filling,
        AddArea,
        CreateCellMask,
        ExpandArea,
        DeepLearningBox,
        DeepLearningTool,
        SelectOnRef,
        TextureEnergyNTA,
        TextureEnergyMTA,
        TextureEnergyLTA,
        TextureEnergyNTB,
        TextureEnergyMTB,
        TextureEnergyLTB,
        DeepNucleusDetectorMLFilter,
        DeepNucleusFinderMLFilter,
        Dot,
        Line,
        Plane,
        Spot,
        PlotData,
        PlotRegion,
        PreAssemble,
    }
}
