/*
 * Declares a device accessor reporting dummy mode and an integer GetCompInit result.
 */
namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface ICscmDeviceAccessor
    {
        bool IsDummy { get; }
        int GetCompInit();
    }
}
