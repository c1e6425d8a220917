 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
   /// <summary>
   /// Laser power monitor channels. They add 785 on top of the beam combiner's four lines.
   /// </summary>
   public enum LaserCh
    {
        /// <summary>
        /// 405
        /// </summary>
        L405 = 1,
        /// <summary>
        /// 488
        /// </summary>
        L488 = 2,
        /// <summary>
        /// 561
        /// </summary>
        L561 = 3,
        /// <summary>
        /// 640
        /// </summary>
        L640 = 4,
        /// <summary>
        /// 785
        /// </summary>
        L785 = 5,
    }
}
