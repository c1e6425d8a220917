 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Gas flow per mixer channel. Flow and status use two separate channel enums.
    /// </summary>
    public interface IFlowController
    {
        /// <summary>
        /// 流量设定 
        /// </summary>
        /// <param name="mixerCh">气体chanel</param>
        /// <param name="flow">流量</param>
        /// <returns></returns>
        void SetFlow(GasMixerFlowCh mixerCh, float flow);
        /// <summary>
        /// 流量获得
        /// </summary>
        /// <param name="mixerCh">气体chanel</param>
        /// <returns></returns>
        float GetFlow(GasMixerFlowCh mixerCh);

        /// <summary>
        /// Status is indexed by GasMixerControllerCh, which is Air, CO2 or Mix, not by a flow
        /// channel.
        /// </summary>
        string GetGasMixerStatus(GasMixerControllerCh mixerCh);
    }    
    
}
