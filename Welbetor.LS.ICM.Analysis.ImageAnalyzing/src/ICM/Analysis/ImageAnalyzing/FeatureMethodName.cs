/*
 * Names the feature measurements: size, centroid and bounding values, shape measures, skeleton
 * counts, intensity values, a count, and aggregates over linked objects (sort, count, average,
 * sum, min, max, SD, median).
 */
namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public enum FeatureMethodName
    {
        Area,
        Volume,
        CentroidX,
        CentroidY,
        CentroidZ,
        CentroidWellX,
        CentroidWellY,
        MinX,
        MinY,
        MinZ,
        MaxX,
        MaxY,
        MaxZ,
        Diameter,
        Contlength,
        Lateralarea,
        Surfacearea,
        Circularity,
        Sphericity,
        SkeletonLength,
        JunctionCount,
        BranchCount,
        TotalIntensity,
        MeanIntensity,
        SdvIntensity,
        MinIntensity,
        MaxIntensity,
        Count,
        LinkedSort,
        LinkedCount,
        LinkedAverage,
        LinkedSum,
        LinkedMin,
        LinkedMax,
        LinkedSD,
        LinkedMedian
    }
}
