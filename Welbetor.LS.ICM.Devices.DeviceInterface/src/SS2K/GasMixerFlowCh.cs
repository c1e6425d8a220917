 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// 溙惜流量チャンネル
    /// </summary>
    public enum GasMixerFlowCh
    {
        /// <summary>
        /// あ
        /// </summary>
        Ch1 = 1,
        /// <summary>
        /// 2
        /// </summary>
        Ch2 = 2,
        /// <summary>
        /// 3
        /// </summary>
        Ch3 = 3,
    }
    
}
