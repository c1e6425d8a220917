/*
 * Enums for time-point grouping (Individual, Each, Total) and time-point target selection (All,
 * Range, Selection), each starting at 0.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    public enum TimePointType
    {
        Individual,
        Each,
        Total,
    }
    public enum TimePointTargetType
    {
        All,
        Range,
        Selection,
    }
}
