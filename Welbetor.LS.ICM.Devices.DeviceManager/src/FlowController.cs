/*
 * Implements the same IFlowController calls as DeviceGasMixer, through a RemoteDeviceSerial
 * supplied by the caller. It uses the SYS_ device ID and the GASFLOW and GFSTATUS keywords
 * instead. The mixer or controller channel enum, cast to int, selects the line.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class FlowController : MiscDeviceBase, IFlowController
    {
        protected override string DeviceID
        {
            get
            {
                return "SYS_";
            }
        }
        public FlowController(RemoteDeviceSerial remote) : base(remote)
        {
        }

        /// <summary>
        /// 流量読込み
        /// </summary>
        public float GetFlow(GasMixerFlowCh mixerCh)
        {
            string commandStr = CombineGetCommandStr("GASFLOW", (int)mixerCh);
            return GetParameterFloat(commandStr);
        }

        public void SetFlow(GasMixerFlowCh mixerCh, float flow)
        {
            // The flow value goes in the same GASFLOW keyword that GetFlow reads back, after the
            // channel number.
            string commandStr = CombineSetCommandStr("GASFLOW", (int)mixerCh, flow);
            SetParameter(commandStr);
        }
        /// <summary>
        /// パラメータステータスを読む(流量の過不足)
        /// </summary>
        public string GetGasMixerStatus(GasMixerControllerCh controllerCh)
        {
            // The reply is returned as unparsed text, like the STATUS query in DeviceGasMixer.
            string commandStr = CombineGetCommandStr("GFSTATUS", (int)controllerCh);
            return GetParameterString(commandStr);
        }
    }
}
