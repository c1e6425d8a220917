/*
 * Serves the IAtCoreService contract by calling the native Andor SDK3 functions in this process
 * through the static AtCore class. Addresses are converted between the contract's long values and
 * IntPtr. It owns a DataManagerIPCHost, which handles CreateBuffers and DeleteBuffers, so frame
 * buffers are made in the process that runs the SDK and shared by name as memory-mapped files.
 * KeepAlive returns true without doing any work, so a reply only shows that the service answers.
 */
using System;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
public class AtCoreService : IAtCoreService
{
    public int AT_InitialiseLibrary()
    {
        return AtCore.AT_InitialiseLibrary();
    }

    public int AT_FinaliseLibrary()
    {
        return AtCore.AT_FinaliseLibrary();
    }

    public int AT_Open(int deviceIndex, out int handle)
    {
        return AtCore.AT_Open(deviceIndex, out handle);
    }

    public int AT_Close(int hndl)
    {
        return AtCore.AT_Close(hndl);
    }

    /// <summary>
    /// Registration is public here, but AtCoreIPC has no matching member to reach it across the
    /// pipe.
    /// </summary>
    public int AT_RegisterFeatureCallback(int hndl, string fearure, AtCore.FeatureCallbackDelegate evCallback, IntPtr context)
    {
        return AtCore.AT_RegisterFeatureCallback(hndl, fearure, evCallback, context);
    }

    public int AT_UnregisterFeatureCallback(int hndl, string feature, AtCore.FeatureCallbackDelegate evCallback, IntPtr context)
    {
        return AtCore.AT_UnregisterFeatureCallback(hndl, feature, evCallback, context);
    }

    public int AT_IsImplemented(int hndl, string feature, out int implemented)
    {
        return AtCore.AT_IsImplemented(hndl, feature, out implemented);
    }

    public int AT_IsReadOnly(int hndl, string feature, out int readOnly)
    {
        return AtCore.AT_IsReadOnly(hndl, feature, out readOnly);
    }

    public int AT_IsReadable(int hndl, string feature, out int readable)
    {
        return AtCore.AT_IsReadable(hndl, feature, out readable);
    }

    public int AT_IsWritable(int hndl, string feature, out int writable)
    {
        return AtCore.AT_IsWritable(hndl, feature, out writable);
    }

    public int AT_SetInt(int hndl, string feature, long value)
    {
        return AtCore.AT_SetInt(hndl, feature, value);
    }

    public int AT_GetInt(int hndl, string feature, out long value)
    {
        return AtCore.AT_GetInt(hndl, feature, out value);
    }

    public int AT_GetIntMax(int hndl, string feature, out long maxValue)
    {
        return AtCore.AT_GetIntMax(hndl, feature, out maxValue);
    }

    public int AT_GetIntMin(int hndl, string feature, out long minValue)
    {
        return AtCore.AT_GetIntMin(hndl, feature, out minValue);
    }

    public int AT_SetFloat(int hndl, string feature, double value)
    {
        return AtCore.AT_SetFloat(hndl, feature, value);
    }

    public int AT_GetFloat(int hndl, string feature, out double value)
    {
        return AtCore.AT_GetFloat(hndl, feature, out value);
    }

    public int AT_GetFloatMax(int hndl, string feature, out double maxValue)
    {
        return AtCore.AT_GetFloatMax(hndl, feature, out maxValue);
    }

    public int AT_GetFloatMin(int hndl, string feature, out double minValue)
    {
        return AtCore.AT_GetFloatMin(hndl, feature, out minValue);
    }

    public int AT_SetBool(int hndl, string feature, int value)
    {
        return AtCore.AT_SetBool(hndl, feature, value);
    }

    public int AT_GetBool(int hndl, string feature, out int value)
    {
        return AtCore.AT_GetBool(hndl, feature, out value);
    }

    public int AT_SetEnumIndex(int hndl, string feature, int value)
    {
        return AtCore.AT_SetEnumIndex(hndl, feature, value);
    }

    public int AT_SetEnumString(int hndl, string feature, string enumString)
    {
        return AtCore.AT_SetEnumString(hndl, feature, enumString);
    }

    public int AT_GetEnumIndex(int hndl, string feature, out int value)
    {
        return AtCore.AT_GetEnumIndex(hndl, feature, out value);
    }

    public int AT_GetEnumCount(int hndl, string feature, out int count)
    {
        return AtCore.AT_GetEnumCount(hndl, feature, out count);
    }

    public int AT_IsEnumIndexAvailable(int hndl, string feature, int index, out int available)
    {
        return AtCore.AT_IsEnumIndexAvailable(hndl, feature, index, out available);
    }

    public int AT_IsEnumIndexImplemented(int hndl, string feature, int index, out int implemented)
    {
        return AtCore.AT_IsEnumIndexImplemented(hndl, feature, index, out implemented);
    }

    public int AT_GetEnumStringByIndex(int hndl, string feature, int index, ref StringBuilder enumString, int stringLength)
    {
        // enumString is passed to the native call by value. The builder the ref parameter points
        // to is the one that gets filled.
        return AtCore.AT_GetEnumStringByIndex(hndl, feature, index, enumString, stringLength);
    }

    public int AT_Command(int hndl, string feature)
    {
        return AtCore.AT_Command(hndl, feature);
    }

    public int AT_SetString(int hndl, string feature, string value)
    {
        return AtCore.AT_SetString(hndl, feature, value);
    }

    public int AT_GetString(int hndl, string feature, ref StringBuilder value, int stringLength)
    {
        // As above, the native call fills the builder that value points to and never replaces the
        // reference.
        return AtCore.AT_GetString(hndl, feature, value, stringLength);
    }

    public int AT_GetStringMaxLength(int hndl, string feature, out int maxStringLength)
    {
        return AtCore.AT_GetStringMaxLength(hndl, feature, out maxStringLength);
    }

    public int AT_QueueBuffer(int hndl, long addr, int ptrSize)
    {
        // The long address is only meaningful in this process's memory, for example one of the
        // ptrs from CreateBuffers; new IntPtr rebuilds the pointer from it.
        return AtCore.AT_QueueBuffer(hndl, new IntPtr(addr), ptrSize);
    }

    public int AT_WaitBuffer(int hndl, out long addr, ref int ptrSize, uint timeout)
    {
        IntPtr ptr = IntPtr.Zero;
        // The native wait fills ptr, ToInt64 turns it into the contract's long, and ret is
        // returned as the SDK gave it.
        int ret = AtCore.AT_WaitBuffer(hndl, out ptr, ref ptrSize, timeout);
        addr = ptr.ToInt64();
        return ret;
    }

    public int AT_Flush(int hndl)
    {
        return AtCore.AT_Flush(hndl);
    }

    public bool CreateBuffers(int hndl, int imageSizeBytes, int bufcount, out string[] mmfname, out long[] ptrs)
    {
        // datamgr maps bufcount named shared buffers and queues each one with the SDK under this
        // camera handle. It reports the mapping names and the view addresses.
        return this.datamgr.CreateBuffers(hndl, imageSizeBytes, bufcount, out mmfname, out ptrs);
    }

    public void DeleteBuffers()
    {
        // Releases the views and mappings held in the arrays from the latest CreateBuffers.
        this.datamgr.DeleteBuffers();
    }

    public bool KeepAlive()
    {
        // Dummy
        return true;
    }
    /// <summary>
    /// There is one buffer set per service instance. A later CreateBuffers replaces the arrays, so
    /// DeleteBuffers can then reach only the newer set.
    /// </summary>
    private DataManagerIPCHost datamgr = new DataManagerIPCHost();
}
