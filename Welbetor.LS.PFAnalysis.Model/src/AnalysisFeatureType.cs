namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析対象とする特徴量
    /// </summary>
    public enum AnalysisFeatureType
    {
        /// <summary>
        /// 体積
        /// </summary>
        Size,
        /// <summary>
        /// 重心（X,Y,Z)
        /// </summary>
        Centroid,
        /// <summary>
        /// 重心（WellのX,Y)
        /// </summary>
        CentroidWell,
        /// <summary>
        /// 代表点（X,Y,Z)
        /// </summary>
        MinMaxPoint,
        /// <summary>
        /// 直径
        /// </summary>
        Diameter,
        /// <summary>
        /// 周囲長
        /// </summary>
        Circumference,
        /// <summary>
        /// 真円度
        /// </summary>
        Roundness,
        /// <summary>
        /// スケルトン長さ
        /// </summary>
        SkeletonLength,
        /// <summary>
        /// 節点個数
        /// </summary>
        JunctionCount,
        /// <summary>
        /// 枝数
        /// </summary>
        BranchCount,
        /// <summary>
        /// 輝度総和
        /// </summary>
        TotalIntensity,
        /// <summary>
        /// 平均輝度
        /// </summary>
        MeanIntensity,
        /// <summary>
        /// 輝度標準偏差
        /// </summary>
        SdvIntensity,
        /// <summary>
        /// 最小輝度
        /// </summary>
        MinIntensity,
        /// <summary>
        /// 最大輝度
        /// </summary>
        MaxIntensity,
        /// <summary>
        /// 包含極点エネルギー総和
        /// </summary>
        TotalPeakEnergyScore,
        /// <summary>
        /// 包含穴点エネルギー総和
        /// </summary>
        TotalHoleEnergyScore,
        /// <summary>
        /// 包含稜線エネルギー総和
        /// </summary>
        TotalRidgeEnergyScore,
        /// <summary>
        /// 包含谷線エネルギー総和
        /// </summary>
        TotalValleyEnergyScore,
        /// <summary>
        /// 包含辺エネルギー総和
        /// </summary>
        TotalEdgeEnergyScore,
        /// <summary>
        /// 包含鞍点エネルギー総和
        /// </summary>
        TotalSaddleEnergyScore,
        /// <summary>
        /// 包含極点平均エネルギー総和
        /// </summary>
        MeanPeakEnergyScore,
        /// <summary>
        /// 包含穴点平均エネルギー総和
        /// </summary>
        MeanHoleEnergyScore,
        /// <summary>
        /// 包含稜線平均エネルギー総和
        /// </summary>
        MeanRidgeEnergyScore,
        /// <summary>
        /// 包含谷線平均エネルギー総和
        /// </summary>
        MeanValleyEnergyScore,
        /// <summary>
        /// 包含辺平均エネルギー総和
        /// </summary>
        MeanEdgeEnergyScore,
        /// <summary>
        /// 包含鞍点平均エネルギー総和
        /// </summary>
        MeanSaddleEnergyScore,
        /// <summary>
        /// 面積
        /// </summary>
        Area,
        /// <summary>
        /// 体積
        /// </summary>
        Volume,
        /// <summary>
        /// These plain members have no docs. New members belong at the end, because each name's
        /// implicit integer depends on its position.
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
        Contlength,
        Lateralarea,
        Surfacearea,
        Circularity,
        Sphericity,
        Compactness,
        Anisometry,
        /// <summary>
        /// 世代
        /// </summary>
        Generation,
        /// <summary>
        /// 開始時刻 [hour]
        /// </summary>
        FirstTimePoint,
        /// <summary>
        /// 終了時刻 [hour]
        /// </summary>
        LastTimePoint,
        /// <summary>
        /// 持続時間 [hour]
        /// </summary>
        DurationTime,
        /// <summary>
        /// 総移動距離 [um]
        /// </summary>
        TotalDistance,
        /// <summary>
        /// 開始点と終了点間の距離 [um]
        /// </summary>
        NetDistance,
        /// <summary>
        /// 開始点からの最大距離 [um]
        /// </summary>
        MaximumDistance,
        /// <summary>
        /// Confinement時間*1.0／時間
        /// </summary>
        ConfinementRatio,

        /// <summary>
        /// 平均速度 [um/hour]
        /// </summary>
        AverageSpeed,

        /// <summary>
        /// 平均速度 [um/hour]
        /// </summary>
        MeanNetDistanceSpeed,

        /// <summary>
        /// Linearity of forward progression
        /// </summary>
        LinearityOfForwardProgression,

        /// <summary>
        /// オブジェクト"Count"
        /// </summary>
        Count,
        /// <summary>
        /// オブジェクト"LinkedSort"
        /// </summary>
        LinkedSort,
        /// <summary>
        /// オブジェクト"LinkedSplit"
        /// </summary>
        LinkedSplit,
        /// <summary>
        /// オブジェクト"LinkedCount"
        /// </summary>
        LinkedCount,
        /// <summary>
        /// オブジェクト"LinkedAverage"
        /// </summary>
        LinkedAverage,
        /// <summary>
        /// オブジェクト"LinkedSum"
        /// </summary>
        LinkedSum,
        /// <summary>
        /// オブジェクト"LinkedMin"
        /// </summary>
        LinkedMin,
        /// <summary>
        /// オブジェクト"LinkedMax"
        /// </summary>
        LinkedMax,
        /// <summary>
        /// オブジェクト"LinkedSD"
        /// </summary>
        LinkedSD,
        /// <summary>
        /// オブジェクト"LinkedMedian"
        /// </summary>
        LinkedMedian,
        /// <summary>
        /// Original-intensity features are placed after the Linked ones, so their implicit values
        /// follow LinkedMedian.
        /// </summary>
        TotalIntensityOriginal,
        MeanIntensityOriginal,
        SdvIntensityOriginal,
        MinIntensityOriginal,
        MaxIntensityOriginal,
        /// <summary>
        /// Gateスコア設定の場合の特徴量
        /// </summary>
        GateScore,
        ZInt,
        Coordinate,
        CoordinateInWell,
        DMaxNMH,
        ZPosition,
        InRange,
        Perimeter,
        Number,
        MedianIntensity,
        TotalPeak,
        TotalHole,
        TotalRidge,
        TotalValley,
        TotalEdge,
        TotalSaddle,
        MeanPeak,
        MeanHole,
        MeanRidge,
        MeanValley,
        MeanEdge,
        MeanSaddle,
        ZInt3D,
        ZInt2D,
        CenterZ,
        Area3D,
        InRange3D,
        InRange2D,
        Surface,
        Perimeter3D,
        Perimeter2D,
        BoundingRegion,
        ConvexHullRegion,
        CenterX,
        CenterY,
        CenterXInWell,
        CenterYInWell,
        Area2D,
        ResolutionArea,
        ResolutionSurface,
        ResolutionVolume,
        DistanceComponent,
        VolumeComponent,
        CentroidInWellX,
        CentroidInWellY,
        MaxCircumscribedCircleX,
        MinCircumscribedCircleX,
        MaxCircumscribedCircleY,
        MinCircumscribedCircleY,
        MaxCircumscribedCircleZ,
        MinCircumscribedCircleZ,
        OuterCircumferenceWithCise,
        ProjectionArea,
        SurfaceArea,
        Stroke,
        Depth,
        Stroke3D,
        FeretLongAxis,
        FeretShortAxis,
        FeretAngle,
        FeretMaxDiameter,
        FeretMaxDiameterAngle,
        FeretMinDiameter,
        FeretMinDiameterAngle,
        EllipticityLongAxis,
        PlaneArea,
        CentroidPosition,
        CentroidInWell,
        MaxMinCircumscribedCircleCoordinate,
        GeometricDimension,
        Center,
        CenterWell,
        MinMaxArea,
        Position,
        WellSearchPostProcessX,
        WellSearchPostProcessY,
        OBJECT_CENTER,
    }
}
