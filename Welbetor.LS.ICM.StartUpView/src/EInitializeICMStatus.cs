/*
 * Status values returned by LoaderICM and read by ModuleLoader's startup loop.
 */
namespace Welbetor.LS.ICM.StartUpView
{
    public enum EInitializeICMStatus
    {
        InitializeStart = 0x00000000,
        AdiminAutoUpdateSuccess = 0x00000001,
        DoShutDown = 0x00000002,
        InitalizeSuccess = 0x00000003,
    }
}
