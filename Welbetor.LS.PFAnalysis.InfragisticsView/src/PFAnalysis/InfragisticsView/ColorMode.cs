/*
 * Five color modes with explicit values 0 to 4, so int casts keep each mapping.
 */
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public enum ColorMode
    {
        Data = 0,
        TableRow = 1,
        TableCol = 2,
        Table = 3,
        Same = 4,
    }
}
