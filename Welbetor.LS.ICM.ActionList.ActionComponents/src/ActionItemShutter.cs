using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// シャッタ開閉シーケンス
    /// Opens or closes the beam-combiner shutter of the channel's laser: the current-channel
    /// alias's channel, or ChangeChannel when no alias is set. Other light sources have no shutter
    /// and are left as they are.
    /// </summary>
    public class ActionItemShutter : ActionItem
    {
        private AliasObject<Channel> currentChannelAlias;
        private Channel changeChannel;
        private BeamModel beamModel;                            // レーザーモデル
        private IBeam deviceBeamCombiner;                       // デバイス 光源
        private IBrightField deviceBF;                          // デバイス ハロゲンランプ
        private bool isOpen;

        public AliasObject<Channel> CurrentChannelAlias { get { return currentChannelAlias; } set { currentChannelAlias = value; } }
        public Channel ChangeChannel { get { return changeChannel; } set { changeChannel = value; } }
        public BeamModel BeamModel { get { return beamModel; } set { beamModel = value; } }
        public IBeam DeviceBeamCombiner { get { return deviceBeamCombiner; } set { deviceBeamCombiner = value; } }
        public IBrightField DeviceBF { get { return deviceBF; } set { deviceBF = value; } }
        public bool IsOpen { get { return isOpen; } set { isOpen = value; } }

        public ActionItemShutter() : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            Channel ch = (this.CurrentChannelAlias != null) ? this.CurrentChannelAlias.Target : this.ChangeChannel;

            if (ch != null && ch.LightSource.Type == LightSourceType.Laser)
            {
                Laser lightSource = (Laser)ch.LightSource.Target;
                try
                {
                    // シャッタ制御 (1:Open, 0:Close)
                    this.DeviceBeamCombiner.SetSH(lightSource.LightSourceIndex, this.IsOpen ? 1 : 0);
                }
                catch (Exception ex)
                {
                    // The emission state is unknown after a failed shutter command.
                    this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = null;
                    throw ex;
                }

                // 状態退避
                this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = this.IsOpen;
            }

            return base.Exec();
        }
    }
}
