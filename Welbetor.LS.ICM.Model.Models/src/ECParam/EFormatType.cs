/*
 * Release, SpecialRelease and Debug take the implicit values 0, 1 and 2.
 */
namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    public enum EFormatType
    {
        Release,
        SpecialRelease,
        Debug
    }
}
