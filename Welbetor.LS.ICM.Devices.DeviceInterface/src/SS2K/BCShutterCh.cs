 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{    /// <summary>
     /// beam combinerや1のí下、3’ÒF梁s
     /// </summary>
    public enum BCShutterCh
    {
        /// <summary>
        /// 親
        /// </summary>
        All = 0,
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
        /// いより
        /// </summary>
        Safety = 5,
    }

}
