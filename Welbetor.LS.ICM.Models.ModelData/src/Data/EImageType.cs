/*
 * Image kinds Gray16, Float, Binary and Label, numbered 0 to 3.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public enum EImageType
    {
        Gray16 = 0,
        Float = 1,
        Binary = 2,
        Label = 3,
    }
}
