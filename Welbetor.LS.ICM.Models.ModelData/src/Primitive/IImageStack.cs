/*
 * Settable counts of Z stacks and of keys for an image stack.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public interface IImageStack
    {
        int NumberOfZStacks { get; set; }

        int NumberOfKeys { get; set; }
    }
}
