namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;

using System;

/// <summary>
/// The Andor SDK3 calls as AtCoreWrapper makes them: in process (AtCoreLib) or through the
/// grabber host (AtCoreIPC).
/// </summary>
public interface IAtCore : IAtCoreService, IDisposable
{
}
