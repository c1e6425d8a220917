 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// ガスミキサーコントローラのあ
    /// </summary>
    public enum GasMixerControllerCh
    {
        /// <summary>
        /// あ
        /// </summary>
        Air = 1,
        /// <summary>
        /// CO2
        /// </summary>
        CO2 = 2,
        /// <summary>
        /// Mix
        /// </summary>
        Mix = 3,
    }
    
}
