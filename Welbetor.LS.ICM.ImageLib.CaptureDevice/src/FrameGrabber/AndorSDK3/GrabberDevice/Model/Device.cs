/*
 * Groups the channels that share one camera handle and forwards grab requests to the channel with
 * the given index. Every Channel gets the same handle and buffer count, and the overloads without
 * an index act on channel 0.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    class Device
    {
        /// <summary>
        /// boardName
        /// </summary>
        public string boardName;
        /// <summary>
        /// nBoardID
        /// </summary>
        public int nBoardID;
        /// <summary>
        /// Handle
        /// </summary>
        public int handle;
        /// <summary>
        /// channel
        /// </summary>
        public List<Channel> channel;

        /// <summary>
        /// Single-channel form.
        /// </summary>
        public Device(int hDevice, int bufcount) { this.InitInstance(hDevice, 1, bufcount); }
        public Device(int hDevice, int nChannel, int bufcount) { this.InitInstance(hDevice, nChannel, bufcount); }

        /// <summary>
        /// Create the internal instance.
        /// </summary>
        private void InitInstance(int hDevice, int nChannel, int bufcount)
        {
            //Handle
            this.handle = hDevice;


            channel = new List<Channel>(nChannel);
            // Capacity equals nChannel here because the list was created with that capacity, so
            // this builds channels 0 to nChannel-1 in order.
            for (int i = 0; i < channel.Capacity; i++)
            {
                channel.Insert(i, new Channel(hDevice, i, bufcount));
            }
        }

        public void CreateGrabberThread()
        {
            CreateGrabberThread(0);
        }

        public void CreateGrabberThread(int nChannelID)
        {
            this.channel[nChannelID].CreateGrabberThread();
        }

        public void TestPreview()
        {
            // Runs one test cycle per channel in index order; each call blocks until its cycle
            // finishes.
            for (int i = 0; i < channel.Capacity; ++i)
            {
                channel[i].ExecTestPreview();
            }
        }

        public void ExitGrabberThread()
        {
            ExitGrabberThread(0);
        }

        public void ExitGrabberThread(int nChannelID)
        {
            this.channel[nChannelID].ExitGrabberThread();
        }

        public EErrorCode GrabStart(int nChannelID, int nInputNum)
        {
            return channel[nChannelID].GrabStart(nInputNum);
        }

        public EErrorCode GrabStart(int nChannelID)
        {
            return channel[nChannelID].GrabStart();
        }

        public EErrorCode GrabStop(int nChannelID)
        {
            return channel[nChannelID].GrapStop();
        }
    }
}
