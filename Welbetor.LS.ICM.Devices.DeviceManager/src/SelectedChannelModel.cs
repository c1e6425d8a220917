/*
 * Holds the selected channel and the channel list. Assigning either raises the same
 * CurrentChannelChanged event, while editing the list in place raises nothing.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class SelectedChannelModel : ITargetObjectProvider<Channel>
    {
        private Channel currentChannel;
        public Channel CurrentChannel { get => currentChannel; set { currentChannel = value; CurrentChannelChanged(this, EventArgs.Empty); } }

        private List<Channel> currentChannels;
        public List<Channel> CurrentChannels { get => currentChannels; set { currentChannels = value; CurrentChannelChanged(this, EventArgs.Empty); } }

        public event EventHandler CurrentChannelChanged = (sender, arg) =>
        {
        };

        /// <summary>
        /// Ignores both arguments and returns CurrentChannel, which is null until it is set.
        /// </summary>
        public Channel GetObject(Channel type, object indicator)
        {
            return CurrentChannel;
        }
    }
}
