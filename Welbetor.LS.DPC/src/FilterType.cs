/*
 * Declares the filter kinds S and T as an enum.
 */
namespace Welbetor.LS.DPC
{
    public enum FilterType
    {
        S,
        T
    }
}
