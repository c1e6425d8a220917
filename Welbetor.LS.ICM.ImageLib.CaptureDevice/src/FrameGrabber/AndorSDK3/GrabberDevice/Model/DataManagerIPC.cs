/*
 * Uses frame buffers that AtCoreWrapper creates and shares as named memory-mapped files, mapping
 * each one into this process. The buffer values reported by the wrapper go into a DataChecker and
 * into a dictionary that maps each value to its local view pointer, so GetActualImage can turn an
 * address from WaitBuffer into readable memory. DeleteBuffers undoes the mapping and asks the
 * wrapper to release its side.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    class DataManagerIPC : IDataManageable
    {
        private MemoryMappedFile[] mmfs;
        private MemoryMappedViewAccessor[] views;
        /// <summary>
        /// Key: buffer value reported by the wrapper; value: start of the matching local view.
        /// </summary>
        private Dictionary<Int64, IntPtr> ptrdic;
        private DataChecker<Int64> checker;


        public DataChecker<Int64> Checker
        {
            get { return checker; }
        }


        public unsafe bool CreateBuffers(int handle, int imageSizeBytes, int bufcount)
        {
            ptrdic = new Dictionary<long, IntPtr>();
            mmfs = new MemoryMappedFile[bufcount];
            views = new MemoryMappedViewAccessor[bufcount];
            string[] mappedFileNames;
            Int64[] values;
            // The i-th name and the i-th value describe the same buffer; the loop relies on this
            // pairing.
            AtCoreWrapper.CreateBuffers(handle, imageSizeBytes, bufcount, out mappedFileNames, out values);
            for (int i = 0; i < mappedFileNames.Length; i++)
            {
                mmfs[i] = MemoryMappedFile.OpenExisting(mappedFileNames[i]);
                views[i] = mmfs[i].CreateViewAccessor();
                byte* p = (byte*)0;
                // AcquirePointer keeps the view pointer valid until ReleasePointer is called in
                // DeleteBuffers.
                views[i].SafeMemoryMappedViewHandle.AcquirePointer(ref p);
                ptrdic.Add(values[i], (IntPtr)p);
            }
            checker = new DataChecker<Int64>(values);
            // Always returns true; a failure to open a mapping throws instead.
            return true;
        }

        public void DeleteBuffers()
        {
            for (int i = 0; i < mmfs.Length; i++)
            {
                MemoryMappedFile m = mmfs[i];
                MemoryMappedViewAccessor v = views[i];

                // Each step swallows its own exceptions so that one bad buffer does not stop the
                // rest from being released; the pointer is released before the view is disposed.
                if (v != null)
                {
                    try
                    {
                        v.SafeMemoryMappedViewHandle.ReleasePointer();
                    }
                    catch
                    {

                    }

                    try
                    {
                        v.Dispose();
                        v = null;
                    }
                    catch
                    {
                    }
                }

                if (m != null)
                {
                    try
                    {
                        m.Dispose();
                        m = null;
                    }
                    catch
                    {
                    }
                }

            }
            ptrdic.Clear();
            ptrdic = null;
            checker = null;
            AtCoreWrapper.DeleteBuffers();
        }

        public bool GetActualImage(Int64 src, int imageSize, int width, int height, int stride, ref ushort[] imageArray, bool useMetaData, ref Int64 time)
        {
            IntPtr pBuf;

            // An address that is not among the mapped buffers returns false, which DoAfterGrabed
            // logs as an incorrect buffer pointer.
            if (ptrdic.TryGetValue(src, out pBuf) == false)
            {
                return false;
            }

            DataUtil.GetActualImage(pBuf, width, height, stride, ref imageArray, useMetaData, imageSize, ref time);

            return true;
        }


    }
}
