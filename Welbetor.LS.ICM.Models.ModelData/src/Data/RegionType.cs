/*
 * Region kinds; Points and Outline implicitly take 3 and 4.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public enum RegionType
    {
        Binary = 1,
        Label = 2,
        Points,
        Outline,
    }
}
