using System;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Item;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using static Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55.IPM_Win55;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55
{
    /// <summary>
    /// Event of the channel thread: 1 frame start, 2 frame end.
    /// </summary>
    delegate void CallBackDelegate(uint ulEvent);

    /// <summary>
    /// IPM5512 Camera Link board (IPM_Win55 library), channel of the camera parameter; frames are
    /// grabbed by the channel thread into the board memory.
    /// </summary>
    internal class IPM5512_SCL : IFrameGrabber
    {
        private readonly CommonItem item = new CommonItem();
        private IntPtr handle;
        private IpmMemory memory;
        private Channel channel;
        private CameraFunction.CallBackDelegate callback;
        private int grabTimeOut_ms;

        internal IPM5512_SCL(CameraParameter param)
        {
            item.FlipRotateType = param.ImageRotation.ToRotateFlipType();
            handle = mgOpen(param.Grabber.CameraLink.DeviceID);
            if (handle == IntPtr.Zero)
            {
                throw new InvalidOperationException(GetType() + " " + LocalizeResource.Properties.Resources.EXEC_FrameGrabber_Open);
            }
            memory = new IpmMemory();
            channel = new Channel(handle, memory) { nId = param.Grabber.CameraLink.Channel };
            if (mgSetCameraConfig(handle, ref channel.camConfig) != 0)
            {
                // On a config failure the board handle is closed before the throw.
                Close();
                throw new InvalidOperationException(GetType() + " " + LocalizeResource.Properties.Resources.EXEC_FrameGrabber_Open);
            }
            // The configured size becomes the default size that ChangeFrameInfo divides.
            item.frameWidth = item.frameWidthDefault = (int)channel.frameInfo.XIMAGE;
            item.frameHeight = item.frameHeightDefault = (int)channel.frameInfo.YIMAGE;
            // Two bytes per pixel: 2048 × 2048 gives 8,388,608 bytes.
            memory.dwAllocSize = (uint)(item.frameWidth * item.frameHeight * sizeof(ushort));
            memory.pImgBuf = Marshal.AllocHGlobal((int)memory.dwAllocSize);
            memory.memoryTable.pMemory = memory.pImgBuf;
            memory.memoryTable.dwSize = memory.dwAllocSize;
            // The handler reads the callback field when the thread fires, so RegistCallback may
            // come after the thread starts.
            channel.callback = ev => callback?.Invoke(ev);
            channel.CreateGrabberThread();
        }

        public int FrameWidth => item.frameWidth;

        public int FrameHeight => item.frameHeight;

        public int GrabTimeOut_ms
        {
            get { return grabTimeOut_ms; }
            set
            {
                grabTimeOut_ms = value;
                channel.SetGrabTimeOut(value);
            }
        }

        public void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level)
        {
            // The timeout is the exposure cycle in ms: 33000 µs gives 33 ms.
            GrabTimeOut_ms = (int)(ulExpCycle / 1000);
        }

        public void ChangeFrameInfo(uint reductionRatio)
        {
            // Integer division: ratio 2 turns 2048 into 1024, and ratio 0 throws
            // DivideByZeroException. The buffer keeps its full-size allocation, which holds any
            // frame reduced by a ratio of 1 or more.
            item.frameWidth = item.frameWidthDefault / (int)reductionRatio;
            item.frameHeight = item.frameHeightDefault / (int)reductionRatio;
            channel.frameInfo.XIMAGE = (uint)item.frameWidth;
            channel.frameInfo.YIMAGE = (uint)item.frameHeight;
        }

        public void GrabStart(uint nInputNum)
        {
            channel.GrabStart((int)nInputNum);
        }

        public void GrabStart()
        {
            channel.GrabStart();
        }

        public void GrabStop()
        {
            channel.GrabStop();
        }

        public void Close()
        {
            // A zero handle means the board is already closed, so Close may be called twice.
            if (handle == IntPtr.Zero)
            {
                return;
            }
            if (channel != null)
            {
                // The thread is stopped and ended before the handle closes and the buffer is
                // freed, so it no longer writes into either.
                channel.GrabStop();
                channel.ExitGrabberThread();
            }
            mgClose(handle);
            handle = IntPtr.Zero;
            if (memory != null && memory.pImgBuf != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(memory.pImgBuf);
                memory.pImgBuf = IntPtr.Zero;
            }
        }

        public void RegistCallback(CameraFunction.CallBackDelegate fEventFunc)
        {
            callback = fEventFunc;
        }

        public void LockData(out YCVImage image)
        {
            // The board buffer is read directly and nothing is locked, which is why UnLockData is
            // empty.
            item.ImageCopy(memory.pImgBuf, out image);
        }

        public void UnLockData()
        {
        }

        public void SuspendCapturing()
        {
            channel.GrabStop();
        }

        public void ResumeCapturing()
        {
        }
    }
}
