/*
 * Creates the grabber that matches the camera parameters. It only handles a CameraLink interface
 * named APX_3312, and the new object opens the device in its constructor, so failures surface
 * here. Any other combination throws ArgumentOutOfRangeException.
 */
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;



namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <Summary>
    /// 各デバイスクラスのファクトリクラス。デバイスセット時に使用する
    /// </Summary>
    internal class DeviceFactory
    {

        /// <Summary>
        /// フレームグラバー初期化
        /// </Summary>
        /// <param name="param">インターフェースタイプによって、エレメントを扱い分ける</param>
        internal static APX_3312 CreateGrabberDevice(CameraParameter param)
        {
            // Both the interface type and the interface name must match; either one alone is
            // rejected.
            if (param.Grabber.DeviceInterfaceType == DeviceInterfaceType.CameraLink &&
                param.Grabber.DeviceInterfaceName == DeviceInterfaceName.APX_3312
                )
            {
                return new APX_3312(param);
            }


            throw new System.ArgumentOutOfRangeException(Resources.EXEC_DeviceFactory_CreateGrabberDevice);

        }
    }
}
