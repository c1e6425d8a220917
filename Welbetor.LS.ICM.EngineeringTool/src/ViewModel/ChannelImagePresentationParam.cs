using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// チャンネル画像表示に必要なパラメータ
    /// (the channel, its display setting, and the smallest range the auto contrast may give).
    /// </summary>
    public class ChannelImagePresentationParam
    {
        public Channel Channel { get; set; }

        public ViewSetting ViewSetting { get; set; }

        /// <summary>
        /// 自動コントラストの最小幅 (the auto-contrast default of ChannelImagePresentationParamViewModel)
        /// </summary>
        public int MinAutoContrastRange { get; set; } = 64;
    }
}
