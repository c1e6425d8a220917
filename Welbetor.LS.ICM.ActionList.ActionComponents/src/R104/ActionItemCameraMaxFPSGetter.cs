/*
 * Reads the maximum frame rate of the selected channel's camera and passes it to a callback. Exec
 * applies the channel's camera parameters with a begin/end pair, then queries GetMaxFPS.
 */
using System;
using Welbetor.LS.ICM.ActionList.Interface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;

namespace Welbetor.LS.ICM.ActionList.ActionComponents.R104
{
    public class ActionItemCameraMaxFPSGetter : ActionItem
    {
        private SelectedChannelModel channelModel;

        public SelectedChannelModel ChannelModel
        {
            get { return channelModel; }
            set { channelModel = value; }
        }

        private ImageAcquisition imageAquisition;

        public ImageAcquisition ImageAquisition
        {
            get { return imageAquisition; }
            set { imageAquisition = value; }
        }

        public Action<double> FPSObtained { get; set; }

        public ActionItemCameraMaxFPSGetter()
        {
        }

        public override ExecResult Exec()
        {
            // The begin/end pair runs before the query, so GetMaxFPS is read after the channel's
            // parameters are set.
            imageAquisition.BeginSetCameraParameter(ChannelModel.CurrentChannel, true);
            imageAquisition.EndSetCameraParameter(ChannelModel.CurrentChannel);
            double maxfps = 0;
            ChannelModel.CurrentChannel.CameraSetting.Camera.IFunction.GetMaxFPS(ref maxfps);
            // FPSObtained must be assigned before Exec runs; it receives the value that GetMaxFPS
            // wrote into maxfps.
            FPSObtained(maxfps);
            return base.Exec();
        }

        /// <summary>
        /// The index is ignored, so both overloads run the same query.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            return Exec();
        }
    }
}
