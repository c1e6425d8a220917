 
/*
 * Selects the master alone or the master and slave boards for memory calls.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum MemoryCh
    {
        MasterOnly = 0,
        MaterAndSlave = 1,
    }
}
