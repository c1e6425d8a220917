/*
 * Builds CameraParameter objects that describe a camera and its frame grabber, and resolves the
 * CaptureDevice folder layout where their settings files live. All the public creators funnel into
 * the private thirteen-argument CreateParameter, which copies the arguments onto a new instance.
 * The DCAM method produces one parameter per reported device, while the AndorSDK3 method produces
 * at most one. The directory helpers return an empty string when the parent folder does not exist,
 * and otherwise create any missing subfolder before returning its path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber;
using Dcam = Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using CameraProviderItems = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    /// <summary>
    /// カメラパラメータ情報を作成するクラス
    /// </summary>
    public class CameraParameterFactory
    {
        /// <summary>
        /// Top-level folder under which the camera and grabber paths below are built, e.g.
        /// CaptureDevice\Camera\ORCA_Fusion.xml on Windows.
        /// </summary>
        public const string Capture_Device_Folder = "CaptureDevice" ;

        /// <summary>
        /// ini ファイルのフォルダ名
        /// </summary>
        public const string Camera_Folder = "Camera";
        public const string FrameGrabber_Folder = "FrameGrabber";

        /// <summary>
        /// 1台目のカメラ1台目の取り込み装置特性情報を作成する
        /// </summary>
        public static CameraParameter CreateParameter(CameraProviderItems.CameraName cName, CameraParameter.ECameraGainType gainType, string camIniSourceFolder, string camIniFileRelativePath, 
            CameraProviderItems.GrabberName gName, CameraProviderItems.DeviceInterfaceType iType, CameraProviderItems.DeviceInterfaceName iName, ImageRotation imageRotation )
        {
            // Passes -1 for device ID and channel, "-1" for the port (which becomes an empty
            // serial port name), and empty grabber ini folder and path, so no grabber ini file is
            // listed.
            return CreateParameter(cName, gainType, camIniSourceFolder, camIniFileRelativePath, gName, iType, iName, -1, -1, "-1", "", "", imageRotation );
        }


        /// <summary>
        /// Like the shorter overload, but also carries the CameraLink device ID, channel, serial
        /// port and one grabber ini file.
        /// </summary>
        public static CameraParameter CreateCameraLinkParameter(CameraProviderItems.CameraName cName, CameraParameter.ECameraGainType gainType, string camIniSourceFolder, string camIniFileRelativePath, 
            CameraProviderItems.GrabberName gName, CameraProviderItems.DeviceInterfaceType iType, CameraProviderItems.DeviceInterfaceName iName, int devId, int ch, string portNumber, 
            string grabberIniSourceFolder, string grabberIniFileRelativePath, ImageRotation imageRotation)
        {
            return CreateParameter(cName, gainType, camIniSourceFolder, camIniFileRelativePath, gName, iType, iName, devId, ch, portNumber, grabberIniSourceFolder, grabberIniFileRelativePath, imageRotation);
        }

        /// <summary>
        /// Builds a DUMMY camera and grabber that still reads its camera settings from the given
        /// folder and path, with no rotation or flip.
        /// </summary>
        public static CameraParameter CreateDummyCameraParameter(string camIniSourceFolder, string camIniFileRelativePath)
        {
            CameraParameter para = new CameraParameter();

            return CreateParameter(CameraProviderItems.CameraName.DUMMY, CameraParameter.ECameraGainType.Index, camIniSourceFolder, camIniFileRelativePath, 
                Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems.GrabberName.DUMMY, CameraProviderItems.DeviceInterfaceType.DUMMY, CameraProviderItems.DeviceInterfaceName.DUMMY, -1, -1, "-1", "", "",
                ImageRotation.CreateImageRotation(RotateFlipType.RotateNoneFlipNone));
        }

        /// <summary>
        /// DUMMY parameter with an empty camera ini folder and path and with
        /// ImageRotation.NoRotation.
        /// </summary>
        public static CameraParameter CreateDummyCameraParameter()
        {
            CameraParameter para = new CameraParameter();

            return CreateParameter(CameraProviderItems.CameraName.DUMMY, CameraParameter.ECameraGainType.Index, "", "",
                Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems.GrabberName.DUMMY, CameraProviderItems.DeviceInterfaceType.DUMMY, CameraProviderItems.DeviceInterfaceName.DUMMY, -1, -1, "-1", "", "",
                ImageRotation.NoRotation );
        }

        /// <summary>
        /// Marks a slot with no device: the camera name and interface name are NotAssigned, while
        /// the grabber name and interface type are DUMMY.
        /// </summary>
        public static CameraParameter CreateNoAssingDeviceParameter()
        {
            CameraParameter para = new CameraParameter();

            return CreateParameter(CameraProviderItems.CameraName.NotAssigned, CameraParameter.ECameraGainType.Index, "", "",
                Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems.GrabberName.DUMMY, CameraProviderItems.DeviceInterfaceType.DUMMY, CameraProviderItems.DeviceInterfaceName.NotAssigned, -1, -1, "-1", "", "",
                ImageRotation.CreateImageRotation(RotateFlipType.RotateNoneFlipNone));
        }

        /// <summary>
        /// Copies each argument onto a fresh CameraParameter; only the port and the grabber ini
        /// path are interpreted rather than copied.
        /// </summary>
        private static CameraParameter CreateParameter(CameraProviderItems.CameraName cName, CameraParameter.ECameraGainType gainType, string camIniSourceFolder, string camIniFileRelativePath,
            CameraProviderItems.GrabberName gName, CameraProviderItems.DeviceInterfaceType iType, CameraProviderItems.DeviceInterfaceName iName, int devId, int ch, string portNumber, 
            string grabberIniSourceFolder, string grabberIniFileRelativePath, ImageRotation imageRotation)
        {
            CameraParameter para = new CameraParameter();

            #region カメラ情報
            para.Camera.Name = cName;
            para.Camera.GainType = gainType;
            para.Camera.DataForlder = camIniSourceFolder;
            para.Camera.CamIniFileRelativePath = camIniFileRelativePath;
            #endregion

            #region グラバー情報
            para.Grabber.Name = gName;
            para.Grabber.DeviceInterfaceType = iType;
            para.Grabber.DeviceInterfaceName = iName;

            para.Grabber.CameraLink.DeviceID = devId;
            para.Grabber.CameraLink.Channel = ch;

            // "-1" is what the creators pass when there is no serial port, so it becomes an empty
            // name; any other string, including "", is stored as given.
            if (portNumber == "-1")
            { 
                para.Grabber.CameraLink.SerialPortName = ""; 
            }
            else
            {
                para.Grabber.CameraLink.SerialPortName = portNumber;
            }

            para.Grabber.CameraLink.DataForlder = grabberIniSourceFolder;
            // Only a non-empty path is appended, so callers that pass "" leave the ini list as
            // constructed.
            if (grabberIniFileRelativePath != null && grabberIniFileRelativePath != "")
            {
                para.Grabber.CameraLink.IniFileRelativePathList.Add(grabberIniFileRelativePath);
            }
            #endregion

            para.ImageRotation = imageRotation;

            return para;
        }

        /// <summary>
        /// DCAMカメラの特性情報を作成する。
        /// </summary>
        public static List<CameraParameter> GetDcamCameraParameter(bool useDevice = true, bool isIPC = false)
        {
            List<string> devices = null;
            // With useDevice false no DCAM provider is called, and one fixed description line is
            // used as the device list, so the loop below yields exactly one parameter.
            if (!useDevice)
            {
                //dummyComboのときはdllのロードを抑止する。
                devices = new List<string>(); 
                devices.Add("Hamamatsu,C11440-22CU,S/N: 000000,USB3,");
            }
            else
            {
                // Otherwise each string the provider returns describes one device; isIPC is passed
                // through unchanged.
                devices = Dcam.Provider.Instance.GetDcamModelInfomation(isIPC);
            }

            CameraParameter para = new CameraParameter();

            List<CameraParameter> list = new List<CameraParameter>();

            foreach (string line in devices)
            {
                // A line containing "C14440" becomes ORCA_Fusion and any other line becomes
                // ORCA_Flash_40; e.g. the fixed line above contains "C11440", so it becomes
                // ORCA_Flash_40.
                CameraProviderItems.CameraName cameraName = line.Contains("C14440") == true ? CameraProviderItems.CameraName.ORCA_Fusion : CameraProviderItems.CameraName.ORCA_Flash_40;

                string camIniRelativePath = GetCameraDirectoryOfRelativePath(cameraName);

                // Camera settings come from the system configuration folder plus
                // CaptureDevice\Camera\<name>.xml, gain is in percent, and the grabber is DCAM
                // with no rotation.
                para = CreateParameter(cameraName, CameraParameter.ECameraGainType.Percent, FolderUtil.GetSystemConfiguration(true), camIniRelativePath, CameraProviderItems.GrabberName.DCAM,
                    CameraProviderItems.DeviceInterfaceType.DCAM, CameraProviderItems.DeviceInterfaceName.DCAM, ImageRotation.CreateImageRotation(RotateFlipType.RotateNoneFlipNone));

                // The raw device line is kept as the DCAM information, which
                // CameraParameterComparer uses to tell two DCAM cameras apart.
                para.Grabber.Dcam.information = line;
                list.Add(para);
            }

            // Empty when the provider reports no devices.
            return list;
        }


        /// <summary>
        /// AndorSDK3カメラの特性情報を作成する。
        /// </summary>
        public static List<CameraParameter> GetAndorSDK3CameraParameter()
        {
            CameraParameter para = new CameraParameter();

            List<CameraParameter> list = new List<CameraParameter>();

            List<string> devices = Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Provider.Instance.GetModelInfomation();
            // No devices gives an empty list before any provider-independent work is done.
            if ( devices.Count == 0 )
            {
                return list;
            }

            // Rotation is 0 while HorizontalFrip and VerticalFrip are both set.
            ImageRotation rotation = new ImageRotation { Rotation = 0, HorizontalFrip = true, VerticalFrip = true };

            string camIniRelativePath = GetCameraDirectoryOfRelativePath(CameraProviderItems.CameraName.Zyla_55);

            para = CreateParameter(CameraProviderItems.CameraName.Zyla_55, CameraParameter.ECameraGainType.Percent, FolderUtil.GetSystemConfiguration(true), camIniRelativePath, CameraProviderItems.GrabberName.AndorSDK3,
                CameraProviderItems.DeviceInterfaceType.AndorSDK3, CameraProviderItems.DeviceInterfaceName.AndorSDK3, rotation);

            // Entries equal to "SIMCAM CMOS," are dropped; if nothing remains, the list stays
            // empty, and otherwise a single parameter carries the first remaining entry, however
            // many devices were found.
            var results = devices.Where(info => info != "SIMCAM CMOS,");
            if (results != null && results.Count() > 0)
            {
                para.Grabber.AndorSDK3.information = results.First(); // グラバ情報は最初のグラバだけ保持する
                list.Add(para);
            }

            return list;
        }

        /// <summary>
        /// Returns parent\CaptureDevice, creating it if needed, or an empty string when parent
        /// itself does not exist; e.g. C:\cfg gives C:\cfg\CaptureDevice.
        /// </summary>
        public static string GetCaptureDeviceDirectory(string parent)
        {
            if (IsDirExists(parent) == false)
            {
                return string.Empty;
            }

            string directory = Path.Combine(parent, Capture_Device_Folder);
            CreateDirectoryOneTime(directory);
            return directory;
        }

        public static string GetCameraDirectoryOfRelativePath(CameraProviderItems.CameraName cameraName)
        {
            // Gives a relative path only, with the enum name as the file name, e.g. ORCA_Fusion
            // gives CaptureDevice\Camera\ORCA_Fusion.xml on Windows.
            return Path.Combine(Capture_Device_Folder, Camera_Folder, cameraName + ".xml");
        }

        /// <summary>
        /// 対象パス内にCaptureDevice/Cameraがある場合はそれを返却
        /// </summary>
        public static string GetCameraDirectory(string parent)
        {
            if (IsDirExists(parent) == false)
            {
                return string.Empty;
            }

            // Since parent was checked above, this returns a real directory, and CaptureDevice
            // exists before Camera is created beneath it.
            var temp = GetCaptureDeviceDirectory(parent);
            string directory = Path.Combine(temp, Camera_Folder);
            CreateDirectoryOneTime(directory);
            return directory;
        }
        /// <summary>
        /// E.g. DCAM and a.ini give CaptureDevice\FrameGrabber\DCAM\IniFiles\a.ini; nothing is
        /// checked or created on disk.
        /// </summary>
        public static string GetFrameGrabberDirectoryOfRelativePath(CameraProviderItems.GrabberName grabberName, string fileName)
        {
            return Path.Combine(Capture_Device_Folder, FrameGrabber_Folder, grabberName.ToString(), "IniFiles", fileName);
        }
        /// <summary>
        /// Works like GetCameraDirectory but for the FrameGrabber subfolder; the per-grabber and
        /// IniFiles folders are not created here.
        /// </summary>
        public static string GetFrameGrabberDirectory(string parent)
        {
            if (IsDirExists(parent) == false)
            {
                return string.Empty;
            }

            var temp = GetCaptureDeviceDirectory(parent);
            string directory = Path.Combine(temp, FrameGrabber_Folder);
            CreateDirectoryOneTime(directory);
            return directory;
        }
        /// <summary>
        /// DirectoryInfo.Create also makes missing parent folders, and the Exists check skips the
        /// call when the folder is already there.
        /// </summary>
        private static void CreateDirectoryOneTime(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);
            if (!info.Exists)
            {
                info.Create();
            }
        }

        /// <summary>
        /// Reports false for a path that does not exist or that names a file; an empty path throws
        /// from the DirectoryInfo constructor instead of returning false.
        /// </summary>
        private static bool IsDirExists(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);
            return info.Exists;
        }
    }
}
