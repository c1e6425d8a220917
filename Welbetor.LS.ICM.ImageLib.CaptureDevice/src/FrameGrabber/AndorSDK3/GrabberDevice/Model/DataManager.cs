/*
 * Allocates frame buffers in process memory, queues them with the camera and records their
 * addresses in a DataChecker, so returned buffers can be matched in queue order. GetActualImage
 * copies a returned buffer through DataUtil, and DeleteBuffers frees the allocations and drops the
 * checker.
 */
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    /// <summary>
    /// データが常に4バイト境界から始まっていることを一意に保証するマネージャークラス
    /// </summary>
    public class DataManager : IDataManageable
    {
        private IntPtr[] acqBuffers;
        private bool useWrapper;
        private DataChecker<Int64> checker;


        public DataChecker<Int64> Checker
        {
            get { return checker; }
        }


        public DataManager(bool useWrapper)
        {
            this.useWrapper = useWrapper;
        }


        /// <summary>
        /// Stops at the first buffer the camera refuses and returns false; the checker is still
        /// replaced, using the full values array.
        /// </summary>
        public bool CreateBuffers(int handle, int imageSizeBytes, int bufcount)
        {
            acqBuffers = new IntPtr[bufcount];
            Int64[] values = new Int64[bufcount];
            bool bQueued = false;
            for (int i = 0; i < acqBuffers.Length; i++)
            {
                bQueued = queueBuffer(handle, imageSizeBytes, ref acqBuffers[i]);
                if (!bQueued)
                {
                    break;
                }
                values[i] = acqBuffers[i].ToInt64();
            }
            checker = new DataChecker<Int64>(values);
            return bQueued;
        }

        public void DeleteBuffers()
        {
            for (int i = 0; i < acqBuffers.Length; i++)
            {
                // Frees the pointer that AllocHGlobal returned, not the aligned address passed to
                // the camera.
                Marshal.FreeHGlobal(acqBuffers[i]);
                acqBuffers[i] = IntPtr.Zero;
            }
            checker = null;
        }

        /// <summary>
        /// Always returns true; pBuf is the address from WaitBuffer, read directly in this process.
        /// </summary>
        public bool GetActualImage(Int64 pBuf, int size, int width, int height, int stride, ref ushort[] imageArray, bool useMetaData, ref Int64 time)
        {
            DataUtil.GetActualImage(new IntPtr(pBuf), width, height, stride, ref imageArray, useMetaData, size, ref time);

            return true;
        }

        private bool queueBuffer(int handle, int imageSizeBytes, ref IntPtr buf)
        {
            IntPtr buf8 = IntPtr.Zero;
            // Allocates imageSizeBytes + 7 bytes so the address rounded up to the next multiple of
            // 8 still has imageSizeBytes behind it. For example, a 100-byte frame allocated at
            // 0x1003 gets 107 bytes and is queued at 0x1008, ending within the allocation.
            buf = Marshal.AllocHGlobal((int)(DataUtil.Get8ByteAlignedSize(imageSizeBytes)));
            buf8 = new IntPtr(DataUtil.Get8ByteAlignedAddr(buf.ToInt64()));

            bool bQueued = false;
            // useWrapper picks between the wrapper call and the direct SDK call; Channel always
            // passes true.
            if (this.useWrapper)
            {
                if (AtCoreWrapper.QueueBuffer(handle, buf8.ToInt64(), imageSizeBytes) == AtCoreWrapper.AT_SUCCESS)
                {
                    bQueued = true;
                }
            }
            else
            {
                if (AtCore.AT_QueueBuffer(handle, buf8, imageSizeBytes) == AtCore.AT_SUCCESS)
                {
                    bQueued = true;
                }
            }

            return bQueued;
        }
    }
}
