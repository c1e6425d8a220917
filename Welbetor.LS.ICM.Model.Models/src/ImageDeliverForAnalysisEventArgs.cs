/*
 * Event argument carrying a per-channel image stack delivered for analysis.
 */
using System;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 画像配信イベントのパラメータ
    /// </summary>
    public class ImageDeliverForAnalysisEventArgs : EventArgs
    {
        public ChannelImageStack<YCVImage> ChannelImageStack;
    }
}
