/*
 * Bit-flag object kinds. The four low flags combine into All (0xF), further flags run from 0x10 to
 * 0x200, and SameInput sits at bit 20 (0x100000).
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public enum EAnalysisObjectType
    {
        None = 0,

        Image = 0x00000001,

        Bianry = 0x00000002,

        Label = 0x00000004,

        LinkLabel = 0x00000008,

        All = Image | Bianry | Label | LinkLabel,

        SameInput = 0x0001 << 20,
        Binary = 0x10, Region = 0x20, DependencyResult = 0x40, IImageData = 0x80,
        BinaryImage = 0x100,
        ObjectAndObjectList = 0x200,
    }
}
