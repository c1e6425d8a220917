/*
 * Defines two enums. The first chooses between basic, advanced and manual algorithm kinds. The
 * second names the base methods: its early members have explicit integers, and the later ones
 * count upward from the last of those.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Implicit values are Basic 0, Advance 1 and Manual 2.
    /// </summary>
    public enum AlgorithmType
    {
        Basic,
        Advance,
        Manual,
    }
    /// <summary>
    /// The numbers are not contiguous. Keep each existing value when adding members, because stored
    /// data may hold the integers.
    /// </summary>
    public enum BasicBaseMethod
    {
        T1 = 0,
        T2 = 1,
        T3 = 2,
        B1 = 5,
        B2 = 6,
        E1 = 8,
        D1 = 10,
        D2 = 11,
        D3 = 12,
        G1 = 13,
        G2 = 14,
        /// <summary>
        /// Numbering resumes after G2 = 14, so DeepAreaFinder is 15 and T1_D2 is 18. Inserting a
        /// member here shifts every value below it.
        /// </summary>
        DeepAreaFinder,
        FlowDeepAreaFinder,
        DeepNucleusDetector,
        T1_D2,
        AI,
        AI_D2,
        UserThreshold,
        Laplacian,
        MultiScaleImage,
        FocusDepthImage,
        BilateralFilter,
        ANF,
        DynamicThreshold,
        GradThreshold,
        ThresholdSigma,
        Threshold,
        OstuThreshold,
        T4,
        F0,
        F2,
        ML,
        AdvancedNeuriteDetector,
        WatershedD2,
        MachineLearning2,
        MachineLearning1,
        Threshold1,
        DeepCellMask,
        DeepCellMaskD2,
        Threshold3,
        GateBasedSegmentation,
        GateBasedImprovedSegmentation,
        SemanticGateSegmentation,
        machinelearningbasic,
        machinelearningbasicdeepareafinder,
        machinelearningbasicdeepcellfilter,
        machinelearningbasicdeepdetection,
    }
}
