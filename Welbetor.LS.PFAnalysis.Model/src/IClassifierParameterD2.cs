/*
 * Read-only view of a classifier's settings. It exposes source names, method and division-mode
 * selections as KeyDataList, a decimal MinMax range, and two DeepParameter sets (DeepParameter and
 * ExpandDeepParameter), plus numeric and boolean tuning values. All members are getters, so
 * implementers decide how values are stored or derived.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model.Analysis.ClassifyParameter;

namespace Welbetor.LS.PFAnalysis.Model
{
    public interface IClassifierParameterD2
    {
        bool IsTrainMode { get; }
        string Src { get; }
        string Src2 { get; }
        string Src3 { get; }

        KeyDataList Method { get; }

        MinMax<decimal> Range { get; }
        double CellDiameter { get; }
        int PickupNumber { get; }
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
}
