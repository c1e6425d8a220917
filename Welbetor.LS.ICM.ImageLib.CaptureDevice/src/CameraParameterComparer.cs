/*
 * Decides whether two camera parameters describe the same device setup by comparing camera,
 * position and grabber fields one by one, returning false at the first difference; x and y must be
 * non-null, since their members are read without checks.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    /// <summary>
    /// カメラパラメータの比較クラス
    /// </summary>
    internal class CameraParameterComparer : IEqualityComparer<ICaptureDevice.CameraParameter>
    {
        /// <summary>
        /// 同一性のチェック
        /// </summary>
        public bool Equals(ICaptureDevice.CameraParameter x, ICaptureDevice.CameraParameter y)
        {
            // カメラ情報
            if (x.Camera.Name != y.Camera.Name)
            {
                return false;
            }

            // カメラポジション情報
            if (x.CameraPosition.Position != y.CameraPosition.Position)
            {
                return false;
            }

            // グラバー情報
            if (x.Grabber.Name != y.Grabber.Name)
            {
                return false;
            }

            // Besides its name, the grabber must also match on interface type, interface name,
            // CameraLink device ID and channel, and the DCAM information string.
            if (x.Grabber.DeviceInterfaceType != y.Grabber.DeviceInterfaceType)
            {
                return false;
            }

            if (x.Grabber.DeviceInterfaceName != y.Grabber.DeviceInterfaceName)
            {
                return false;
            }

            if (x.Grabber.CameraLink.DeviceID != y.Grabber.CameraLink.DeviceID)
            {
                return false;
            }

            if (x.Grabber.CameraLink.Channel != y.Grabber.CameraLink.Channel)
            {
                return false;
            }

            if (x.Grabber.Dcam.information != y.Grabber.Dcam.information)
            {
                return false;
            }

            // Gain type, ini folders, serial port name and image rotation are not compared, so
            // parameters differing only there count as equal.
            return true;
        }

        /// <summary>
        /// ハッシュコードの取得
        /// </summary>
        public int GetHashCode(ICaptureDevice.CameraParameter obj)
        {
            // Returns the comparer's own hash, the same for every argument, so hash-based
            // collections end up checking each candidate with Equals.
            return this.GetHashCode();
        }
    }
}
