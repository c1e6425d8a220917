 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// beam combinerやいパワー
    /// </summary>
    public enum BCPower
    {
        /// <summary>
        /// Off
        /// </summary>
        Off = 0,
        /// <summary>
        /// レディー
        /// </summary>
        Ready = 1,
        /// <summary>
        /// On
        /// </summary>
        On = 2,
    }
    
}
