/*
 * Runs the Andor SDK3 calls in a child process. The constructor starts FrameGrabber.exe with a
 * fresh named-pipe address and the grabber name, then connects a ServiceProxyManager proxy to that
 * address. Every IAtCore and IAtCoreService member then hands its arguments unchanged to the proxy
 * through the AtCore property, and the result codes and out values come back from the other
 * process. A keep-alive action is set on the manager before Connect. Dispose releases the proxy
 * manager first, then kills and releases the child process.
 */
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;

using System;
using System.Diagnostics;
using System.IO;

using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;

/// <summary>
/// Dispose is the only place here that stops the child process, so each instance should be
/// disposed.
/// </summary>
public class AtCoreIPC : IAtCore, IAtCoreService, IDisposable
{
    /// <summary>
    /// Handle of the launched FrameGrabber.exe; it stays null when the launch fails, and Dispose
    /// then skips the kill.
    /// </summary>
    private Process? atProcess;

    private ServiceProxyManager<IAtCoreService> manager;

    public AtCoreIPC()
    {

        // A new GUID per instance gives each instance and its child its own pipe address.
        string pipeName = "net.pipe://localhost/" + Guid.NewGuid().ToString();

        // The child executable is taken from the folder FolderUtil.GetAppStartupFolder returns,
        // not searched for elsewhere.
        string commserviceFole = Path.Combine(FolderUtil.GetAppStartupFolder(), "FrameGrabber.exe");
        ProcessLauncher pl = new()
        {
            ErrorAct = (ex) =>
            {
                ProviderBase<int>.WriteTraceLog(@"Error: " + ex.Message);
            },
        };
        if (pl.TryLaunch(commserviceFole, pipeName + " " + GrabberName.AndorSDK3.ToString(), ProcessPriorityClass.RealTime) == true)
        {
            this.atProcess = pl.Process;
        }
        else
        {
            // After a failed launch both fields stay null, so no connection exists; Dispose still
            // runs because it checks each field for null.
            return;
        }

        // The proxy uses a net.pipe binding to the same address given to the child, so it can only
        // connect if the child serves IAtCoreService at that exact address.
        this.manager = new ServiceProxyManager<IAtCoreService>()
        {
            Address = pipeName,
            BindingMode = BindingCreator.BindingMode.NetNamedPipe,
            ErrorAct = (ex) =>
            {
                ProviderBase<int>.WriteTraceLog(@"Error: " + ex.Message);
            },
        };

        // Keep alive
        this.manager.KeepAliveAct = () =>
        {
            // The keep-alive ping runs through Provider.Instance.FunctionExecutor instead of being
            // called directly. The returned 0 only gives Invoke a value to return, and the bool
            // from KeepAlive is dropped.
            Provider.Instance.FunctionExecutor.Invoke(() =>
            {
                this.AtCore.KeepAlive();
                return 0;
            });
        };

        manager.Connect();
    }

    /// <summary>
    /// The proxy manager is disposed before the child is killed. Both fields are set to null
    /// afterwards, so a second Dispose does nothing.
    /// </summary>
    public void Dispose()
    {
        if (this.manager != null)
        {
            // The empty using block serves only to call Dispose on the manager.
            using (this.manager)
            {
            }

            this.manager = null;
        }

        if( this.atProcess != null)
        {
            // Kill ends the child; leaving the using block then releases the Process object.
            using (this.atProcess)
            {
                this.atProcess.Kill();
            }

            this.atProcess = null;
        }
    }

    /// <summary>
    /// Every forwarding member goes through this getter, so each call reads the manager's current
    /// ServiceProxy rather than a stored copy.
    /// </summary>
    private IAtCoreService AtCore { get => this.manager.ServiceProxy; }

    public int AT_InitialiseLibrary()
    {
        return this.AtCore.AT_InitialiseLibrary();
    }

    public int AT_FinaliseLibrary()
    {
        return this.AtCore.AT_FinaliseLibrary();
    }

    public int AT_Open(int deviceIndex, out int handle)
    {
        return this.AtCore.AT_Open(deviceIndex, out handle);
    }

    public int AT_Close(int hndl)
    {
        return this.AtCore.AT_Close(hndl);
    }

    public int AT_IsImplemented(int hndl, string feature, out int implemented)
    {
        return this.AtCore.AT_IsImplemented(hndl, feature, out implemented);
    }

    public int AT_IsReadOnly(int hndl, string feature, out int readOnly)
    {
        return this.AtCore.AT_IsReadOnly(hndl, feature, out readOnly);
    }

    public int AT_IsReadable(int hndl, string feature, out int readable)
    {
        return this.AtCore.AT_IsReadable(hndl, feature, out readable);
    }

    public int AT_IsWritable(int hndl, string feature, out int writable)
    {
        return this.AtCore.AT_IsWritable(hndl, feature, out writable);
    }

    public int AT_SetInt(int hndl, string feature, long value)
    {
        return this.AtCore.AT_SetInt(hndl, feature, value);
    }

    public int AT_GetInt(int hndl, string feature, out long value)
    {
        return this.AtCore.AT_GetInt(hndl, feature, out value);
    }

    public int AT_GetIntMax(int hndl, string feature, out long maxValue)
    {
        return this.AtCore.AT_GetIntMax(hndl, feature, out maxValue);
    }

    public int AT_GetIntMin(int hndl, string feature, out long minValue)
    {
        return this.AtCore.AT_GetIntMin(hndl, feature, out minValue);
    }

    public int AT_SetFloat(int hndl, string feature, double value)
    {
        return this.AtCore.AT_SetFloat(hndl, feature, value);
    }

    public int AT_GetFloat(int hndl, string feature, out double value)
    {
        return this.AtCore.AT_GetFloat(hndl, feature, out value);
    }

    public int AT_GetFloatMax(int hndl, string feature, out double maxValue)
    {
        return this.AtCore.AT_GetFloatMax(hndl, feature, out maxValue);
    }

    public int AT_GetFloatMin(int hndl, string feature, out double minValue)
    {
        return this.AtCore.AT_GetFloatMin(hndl, feature, out minValue);
    }

    public int AT_SetBool(int hndl, string feature, int value)
    {
        return this.AtCore.AT_SetBool(hndl, feature, value);
    }

    public int AT_GetBool(int hndl, string feature, out int value)
    {
        return this.AtCore.AT_GetBool(hndl, feature, out value);
    }

    public int AT_SetEnumIndex(int hndl, string feature, int value)
    {
        return this.AtCore.AT_SetEnumIndex(hndl, feature, value);
    }

    public int AT_SetEnumString(int hndl, string feature, string enumString)
    {
        return this.AtCore.AT_SetEnumString(hndl, feature, enumString);
    }

    public int AT_GetEnumIndex(int hndl, string feature, out int value)
    {
        return this.AtCore.AT_GetEnumIndex(hndl, feature, out value);
    }

    public int AT_GetEnumCount(int hndl, string feature, out int count)
    {
        return this.AtCore.AT_GetEnumCount(hndl, feature, out count);
    }

    public int AT_IsEnumIndexAvailable(int hndl, string feature, int index, out int available)
    {
        return this.AtCore.AT_IsEnumIndexAvailable(hndl, feature, index, out available);
    }

    public int AT_IsEnumIndexImplemented(int hndl, string feature, int index, out int implemented)
    {
        return this.AtCore.AT_IsEnumIndexImplemented(hndl, feature, index, out implemented);
    }

    /// <summary>
    /// The text comes back through the ref StringBuilder, so read it from the caller's variable
    /// after the call.
    /// </summary>
    public int AT_GetEnumStringByIndex(int hndl, string feature, int index, ref System.Text.StringBuilder enumString, int stringLength)
    {
        return this.AtCore.AT_GetEnumStringByIndex(hndl, feature, index, ref enumString, stringLength);
    }

    public int AT_Command(int hndl, string feature)
    {
        return this.AtCore.AT_Command(hndl, feature);
    }

    public int AT_SetString(int hndl, string feature, string value)
    {
        return this.AtCore.AT_SetString(hndl, feature, value);
    }

    public int AT_GetString(int hndl, string feature, ref System.Text.StringBuilder value, int stringLength)
    {
        return this.AtCore.AT_GetString(hndl, feature, ref value, stringLength);
    }

    public int AT_GetStringMaxLength(int hndl, string feature, out int maxStringLength)
    {
        return this.AtCore.AT_GetStringMaxLength(hndl, feature, out maxStringLength);
    }

    /// <summary>
    /// addr crosses the pipe only as a number. It is meaningful only in the process that runs the
    /// SDK, as with the ptrs returned by CreateBuffers.
    /// </summary>
    public int AT_QueueBuffer(int hndl, long addr, int ptrSize)
    {
        return this.AtCore.AT_QueueBuffer(hndl, addr, ptrSize);
    }

    /// <summary>
    /// ptr holds an address in the serving process, not in this one; ptrSize is sent and also
    /// returned.
    /// </summary>
    public int AT_WaitBuffer(int hndl, out long ptr, ref int ptrSize, uint timeout)
    {
        return this.AtCore.AT_WaitBuffer(hndl, out ptr, ref ptrSize, timeout);
    }

    public int AT_Flush(int hndl)
    {
        return this.AtCore.AT_Flush(hndl);
    }

    /// <summary>
    /// The service creates bufcount shared buffers. It returns their mapping names, which this
    /// process can open by name, and their addresses in the serving process.
    /// </summary>
    public bool CreateBuffers(int hndl, int imageSizeBytes, int bufcount, out string[] mmfname, out long[] ptrs)
    {
        return this.AtCore.CreateBuffers(hndl, imageSizeBytes, bufcount, out mmfname, out ptrs);
    }

    public void DeleteBuffers()
    {
        this.AtCore.DeleteBuffers();
    }

    /// <summary>
    /// This goes straight through the proxy, unlike KeepAliveAct, which goes through the function
    /// executor.
    /// </summary>
    public bool KeepAlive()
    {
        return this.AtCore.KeepAlive();
    }
}
