/*
 * Two modes numbered from 1, so the default value 0 matches neither member.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum DPCModeType
    {
        Simple = 1,
        Multi = 2,
    }
}
