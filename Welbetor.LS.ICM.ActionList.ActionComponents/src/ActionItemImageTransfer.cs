/*
 * Starts an image transfer on the acquisition object for the channels currently selected in
 * ChannelModel, then finishes through the base Exec.
 */
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemImageTransfer : ActionItem
    {
        Devices.DeviceManager.SelectedChannelModel channelModel;
        Model.Models.R104.ImageAcquisition imageAquisition;

        /// <summary>
        /// 使用チャンネル
        /// </summary>
        public Devices.DeviceManager.SelectedChannelModel ChannelModel
        {
            get
            {
                return this.channelModel;
            }
            set
            {
                this.channelModel = value;
            }
        }

        /// <summary>
        /// 画像取得
        /// </summary>
        public Model.Models.R104.ImageAcquisition ImageAquisition
        {
            get
            {
                return this.imageAquisition;
            }
            set
            {
                this.imageAquisition = value;
            }
        }

        public ActionItemImageTransfer()
        {
        }

        /// <summary>
        /// シーケンス実行処理
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec()
        {
            // Both ImageAquisition and ChannelModel must be set before the item runs; the second
            // argument is always passed as 0.
            ImageAquisition.TransferStart(this.ChannelModel.CurrentChannels, 0);
            
            return base.Exec();
        }

        /// <summary>
        /// シーケンス実行処理
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The index is ignored, so both entry points behave the same.
            return Exec();
        }
    }
}
