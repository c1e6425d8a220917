namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3
{
    /// <summary>
    /// イベント発生時に呼ばれるコールバック関数を指定する
    /// </summary>
    /// <param name="ulEvent">イベントNo</param>
    delegate void CallBackDelegate(uint ulEvent);
}
