/*
 * Makes SDK frame buffers as named memory-mapped files. CreateBuffers fills two parallel arrays
 * slot by slot through queueBuffer. queueBuffer creates a mapping under a fresh GUID name, pins a
 * pointer to its view and queues that memory with AT_QueueBuffer. DeleteBuffers walks the same
 * arrays to unpin and close each view and then close each mapping, so it depends on the arrays
 * left by the last CreateBuffers.
 */
using System;
using System.IO.MemoryMappedFiles;

using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
internal class DataManagerIPCHost
{
    private MemoryMappedFile[] mmfs;
    private MemoryMappedViewAccessor[] views;

    public bool CreateBuffers(int handle, int imageSizeBytes, int bufcount, out string[] names, out long[] addrs)
    {
        this.mmfs = new MemoryMappedFile[bufcount];
        this.views = new MemoryMappedViewAccessor[bufcount];
        addrs = new long[bufcount];
        names = new string[bufcount];

        // Example: with bufcount 3, if slot 1 fails to queue, the loop stops with slots 0 and 1
        // mapped and slot 2 null, and the method returns false. With bufcount 0 the loop never
        // runs and false is returned.
        bool ret = false;
        for (int i = 0; i < mmfs.Length; i++)
        {
            ret = this.queueBuffer(handle, imageSizeBytes, ref mmfs[i], ref views[i], out addrs[i], out names[i]);
            if(ret == false)
            {
                break;
            }
        }

        return ret;
    }

    public void DeleteBuffers()
    {
        for (int i = 0; i < mmfs.Length; i++)
        {
            MemoryMappedFile? mmf = this.mmfs[i];
            MemoryMappedViewAccessor? acc = this.views[i];
            if (acc != null)
            {
                try
                {
                    // ReleasePointer undoes the AcquirePointer from queueBuffer before the view is
                    // disposed. Each failure is swallowed so the remaining buffers are still
                    // released.
                    acc.SafeMemoryMappedViewHandle.ReleasePointer();
                }
                catch
                {

                }

                try
                {
                    acc.Dispose();
                    acc = null;
                }
                catch
                {
                }
            }

            if (mmf != null)
            {
                try
                {
                    mmf.Dispose();
                    mmf = null;
                }
                catch
                {

                }
            }
        }
    }

    private unsafe bool queueBuffer(int handle, int imageSizeBytes, ref MemoryMappedFile mmf, ref MemoryMappedViewAccessor acc, out long addr, out string name) // memory mapped file, accessor, address, name
    {
        name = Guid.NewGuid().ToString();

        long allocSize = DataUtil.Get8ByteAlignedSize(imageSizeBytes);
        mmf = MemoryMappedFile.CreateNew(name, allocSize);

        acc = mmf.CreateViewAccessor();

        IntPtr data = IntPtr.Zero;

        byte* ptr = null;
        acc.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
        data = new IntPtr(ptr);

        // addr is the view's own start address, while the SDK gets the address from
        // Get8ByteAlignedAddr. The view stays pinned until DeleteBuffers releases it.
        addr = data.ToInt64();

        // 8byte align
        IntPtr alignedData = IntPtr.Zero;
        long alignedAddr = DataUtil.Get8ByteAlignedAddr(data.ToInt64());
        alignedData = new IntPtr(alignedAddr);

        bool isOK = false;
        if (AtCore.AT_QueueBuffer(handle, alignedData, imageSizeBytes) == AtCore.AT_SUCCESS)
        {
            isOK = true;
        }

        return isOK;
    }
}
