/*
 * Calls EndSetCameraParameter on the acquisition for each selected channel, in list order, then
 * reports OK.
 */
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models.R104;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemCameraParamChecker : ActionItem
    {
        private SelectedChannelModel channelModel;
        private ImageAcquisition imageAquisition;

        public SelectedChannelModel ChannelModel
        {
            get { return channelModel; }
            set { channelModel = value; }
        }

        public ImageAcquisition ImageAquisition
        {
            get { return imageAquisition; }
            set { imageAquisition = value; }
        }

        public ActionItemCameraParamChecker() { }
        /// <summary>
        /// Execute?
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec()
        {
            // Channels are handled one at a time, and an exception from one channel stops the rest
            // and reaches the caller. ChannelModel and ImageAquisition must be set.
            ChannelModel.CurrentChannels.ForEach(ch =>
            {
                imageAquisition.EndSetCameraParameter(ch);
            });

            return base.Exec();

        }

        public override ExecResult Exec(int index)
        {
            // The index is ignored, so every slice does the same work.
            return Exec();
        }
    }
}
