/*
 * Calls the Andor SDK3 native functions directly in the current process through the static AtCore
 * class. It offers the same IAtCore and IAtCoreService members that AtCoreIPC forwards over a
 * pipe. Most members pass arguments and result codes straight through. Addresses are converted
 * between the contract's long values and IntPtr. The buffer-sharing, keep-alive and dispose
 * members do nothing beyond returning fixed results.
 */
using System;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
public class AtCoreLib : IAtCore, IAtCoreService, IDisposable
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
    /// Callback registration is offered here and in AtCoreService but not on AtCoreIPC. The
    /// parameter spelled fearure is passed on as the feature name.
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

    /// <summary>
    /// The ref on enumString is not passed on. The native call gets the same builder by value, so
    /// the text lands in the caller's object and the reference itself is never replaced.
    /// </summary>
    public int AT_GetEnumStringByIndex(int hndl, string feature, int index, ref StringBuilder enumString, int stringLength)
    {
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

    /// <summary>
    /// As in AT_GetEnumStringByIndex, value is passed on by value and is never reassigned.
    /// </summary>
    public int AT_GetString(int hndl, string feature, ref StringBuilder value, int stringLength)
    {
        return AtCore.AT_GetString(hndl, feature, value, stringLength);
    }

    public int AT_GetStringMaxLength(int hndl, string feature, out int maxStringLength)
    {
        return AtCore.AT_GetStringMaxLength(hndl, feature, out maxStringLength);
    }

    public int AT_QueueBuffer(int hndl, long addr, int ptrSize)
    {
        // new IntPtr(long) rebuilds the pointer from the contract's long. In a 32-bit process, a
        // value outside the int range makes that constructor throw OverflowException.
        return AtCore.AT_QueueBuffer(hndl, new IntPtr(addr), ptrSize);
    }

    public int AT_WaitBuffer(int hndl, out long addr, ref int ptrSize, uint timeout)
    {
        IntPtr ptr = IntPtr.Zero;
        // The native wait fills ptr. ToInt64 widens it into the long the contract uses, and the
        // result code is returned unchanged whether or not the wait succeeded.
        int ret = AtCore.AT_WaitBuffer(hndl, out ptr, ref ptrSize, timeout);
        addr = ptr.ToInt64();
        return ret;
    }

    public int AT_Flush(int hndl)
    {
        return AtCore.AT_Flush(hndl);
    }
    /// <summary>
    /// In process the frames stay in this process's own buffers (DataManager), so no shared
    /// buffers are made.
    /// </summary>
    public bool CreateBuffers(int hndl, int imageSizeBytes, int bufcount, out string[] mmfname, out long[] ptrs)
    {
        // Callers get false with both out arrays null, so they must check the result before
        // touching mmfname or ptrs.
        mmfname = null;
        ptrs = null;
        return false;
    }

    /// <summary>
    /// CreateBuffers makes nothing here, so there is nothing to release.
    /// </summary>
    public void DeleteBuffers()
    {
    }

    /// <summary>
    /// In-process there is no connection to keep alive, so the check simply reports success.
    /// </summary>
    public bool KeepAlive()
    {
        return true;
    }

    /// <summary>
    /// This wrapper holds no resources; the native library is shut down only through
    /// AT_FinaliseLibrary.
    /// </summary>
    public void Dispose()
    {
        //nop
    }
}
