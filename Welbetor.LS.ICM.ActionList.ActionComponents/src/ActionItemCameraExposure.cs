/*
 * Starts exposure for the currently selected channels and reports OK.
 */
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemCameraExposure : ActionItem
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

        public ActionItemCameraExposure() { }
        public override ExecResult Exec()
        {
            // ChannelModel and ImageAquisition must be set. The channel list is passed whole, with
            // a second argument of 0.
            imageAquisition.ExposureStart(ChannelModel.CurrentChannels, 0);
            return base.Exec();
        }

        public override ExecResult Exec(int index)
        {
            // The index from ExecAction is ignored; both overloads do the same work.
            return Exec();
        }
    }
}
