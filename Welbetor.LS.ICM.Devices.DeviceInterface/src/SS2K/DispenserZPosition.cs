/*
 * Z-axis heights for IDispenserZ, from origin and safety through tip mounting, release and
 * discharge, with -1 for error.
 */
using System;

 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum DispenserZPosition
    {
        Origin = 0,
        Safety = 1,
        PrepMount = 2,
        EndMount = 3,
        ReleaseOnTrashBox = 4,
        ReleaseOnMS = 5,
        ReleaseOnTipRack = 6,
        Buffer = 7,
        Discharge = 8,
        DischargePCR = 9,
        Error = -1,
    }
    
}
