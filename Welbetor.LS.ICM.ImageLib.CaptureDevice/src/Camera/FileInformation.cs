/*
 * Holds the identifying header of a camera parameter file: camera name, file version, creation
 * time and user. Parameter writes and reads it as its FileInformation child element, and
 * ParameterParser compares Version against the expected file version.
 */
using System;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera
{
    public class FileInformation : ElementsConvertible
    {
        /// <summary>
        /// カメラ識別名
        /// </summary>
        public CameraProviderItems.CameraName Name { get; set; }
        /// <summary>
        /// ファイルバージョン
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 作成日時
        /// </summary>
        public string CreateTime { get; set; } = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        /// <summary>
        /// 作成ユーザー
        /// </summary>
        public string CreateUser { get; set; } = "";
    }
}
