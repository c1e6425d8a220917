/*
 * Declares image-buffer handling: create a count of buffers for a handle, copy one image from an
 * address into a 16-bit array, and delete the buffers.
 */
using System;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    interface IDataManageable
    {
        DataChecker<long> Checker { get; }
        bool CreateBuffers(Int32 handle, Int32 imageSizeBytes, Int32 bufcount);
        void DeleteBuffers();
        bool GetActualImage(long addr, Int32 size, Int32 width, Int32 height, Int32 stride, ref UInt16[] imageArray, bool useMetaData, ref long time);
    }
}
