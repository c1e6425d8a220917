 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Laser channels of the beam combiner, numbered from one. There is no zero member, unlike the
    /// shutter channel enum.
    /// </summary>
    public enum BCLaserCh
    {
        /// <summary>
        /// 405¬Ìö■
        /// </summary>
        L405 = 1,
        /// <summary>
        /// 488¬Ìö■
        /// </summary>
        L488 = 2,
        /// <summary>
        /// 561¬Ìö■
        /// </summary>
        L561 = 3,
        /// <summary>
        /// 640¬Ìö■
        /// </summary>
        L640 = 4,
    }
    
}
