using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Holds one SDK handle and its channels. DcamWrapper always creates it with one channel, and
    /// every channel gets the same handle and device index.
    /// </summary>
    class DcamDevice
    {
        /// <summary>
        /// デバイスを指す構造体
        /// </summary>
        public IntPtr pHandle;
        /// <summary>
        /// デバイスが持つチャンネル毎のインスタンス
        /// </summary>
        public List<DcamChannel> channel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="hDevice">デバイスを指す構造体</param>
        /// <param name="bufcount">バッファ数</param>
        public DcamDevice(IntPtr hDevice, int bufcount, int iDevice)
        {
            // Uses a single channel.
            InitInstance(hDevice, 1, bufcount, iDevice);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="hDevice">デバイスを指す構造体</param>
        /// <param name="nChannel">チャンネル数</param>
        /// <param name="bufcount">バッファ数</param>
        public DcamDevice(IntPtr hDevice, int nChannel, int bufcount, int iDevice)
        {
            InitInstance(hDevice, nChannel, bufcount, iDevice);
        }

        /// <summary>
        /// インスタンス初期化処理
        /// </summary>
        /// <param name="hDevice">デバイスを指す構造体</param>
        /// <param name="nChannel">チャンネル数</param>
        /// <param name="bufcount">バッファ数</param>
        private void InitInstance(IntPtr hDevice, int nChannel, int bufcount, int iDevice)
        {
            pHandle = hDevice;
            // チャンネルは、とりあえず１固定
            channel = new List<DcamChannel>(nChannel);
            // Capacity equals nChannel right after construction, so this loop creates exactly
            // nChannel channels, indexed from 0.
            for (int i = 0; i < channel.Capacity; ++i)
            {
                channel.Insert(i, new DcamChannel(hDevice, i, bufcount, iDevice));
            }
        }

        /// <summary>
        /// キャプチャ用スレッド立ち上げ
        /// </summary>
        public void CreateGrabberThread()
        {
            // The parameterless overloads always act on channel 0 only.
            CreateGrabberThread(0);
        }

        /// <summary>
        /// キャプチャ用スレッド立ち上げ
        /// </summary>
        public void CreateGrabberThread(int nChannelID)
        {
            channel[nChannelID].CreateGrabberThread(true);
        }

        /// <summary>
        /// キャプチャ用スレッド終了処理
        /// </summary>
        public void ExitGrabberThread()
        {
            // Only channel 0's thread is stopped, matching the single thread started by
            // CreateGrabberThread().
            ExitGrabberThread(0);
        }

        /// <summary>
        /// キャプチャ用スレッド終了処理
        /// </summary>
        public void ExitGrabberThread(int nChannelID)
        {
            channel[nChannelID].ExitGrabberThread();
        }

        /// <summary>
        /// 連続キャプチャスタートを行う
        /// </summary>
        /// <param name="nChannelID"></param>
        /// <param name="nInputNum"></param>
        /// <returns></returns>
        public int GrabStart(int nChannelID, int nInputNum)
        {
            return channel[nChannelID].GrabStart(nInputNum);
        }

        /// <summary>
        /// 連続キャプチャスタートを行う
        /// </summary>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public int GrabStart(int nChannelID)
        {
            return channel[nChannelID].GrabStart();
        }

        /// <summary>
        /// 連続キャプチャストップを行う
        /// </summary>
        /// <returns></returns>
        public int GrabStop(int nChannelID)
        {
            return channel[nChannelID].GrabStop();
        }

        public DCAMBUF_FRAME GetLatestFrame(int nChannelID)
        {
            // Returns whatever frame the channel currently holds as its latest.
            return channel[nChannelID].GetLatestFrame();
        }
    }
}
