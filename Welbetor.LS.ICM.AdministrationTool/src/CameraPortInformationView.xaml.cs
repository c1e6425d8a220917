/*
 * Backs one camera-port row of the administration tool and turns the user's selections into a
 * camera parameter. The constructor calls SetSource, which fills the CameraSelectorViewModel
 * preset list and copies the stored camera, grabber, rotation, flip and position values into
 * bindable properties. Picking a non-Manual preset in the selector calls UpdateCameraSetting,
 * which refills those same properties from the preset. Reading GetSource works in the opposite
 * direction: it builds a parameter for the chosen grabber, looks up the device, checks the
 * connection and reports any error through App.ShowError. The camera and grabber lists are
 * filtered by static delegates that every instance shares, and changes to IsUse or to the serial
 * call back to the owner for validation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Control;
using Welbetor.LS.ICM.Models.ModelData.CoreData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using System.Windows;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// CameraPortInformationView.xaml の相互作用ロジック
    /// </summary>
    public class CameraPortInformationViewModel : AdminToolViewModelBase<Welbetor.LS.ICM.Models.ModelData.Schema.CameraPortInformation>
    {
        /// <summary>
        /// Called with no arguments whenever IsUse changes or SelectedCameraSerial is set to a
        /// non-null value, so the owner can recheck the settings.
        /// </summary>
        public delegate void Validation();
        /// <summary>
        /// Receives the port number and the new value, and only when IsUse really changes value.
        /// </summary>
        public delegate void CameraUseChanged(int portNo, bool use);
        CameraUseChanged cameraUserChangedCallback;
        Validation callbackValidation;
        int portNo;
        bool isUse;
        /// <summary>
        /// Created together with this view model and loaded by SetSource; its selection is what
        /// drives UpdateCameraSetting.
        /// </summary>
        CameraSelectorViewModel cameraSelectorViewModel = new CameraSelectorViewModel();
        string selectedCamera;
        ObservableCollection<string> selectableCameraSerials = new ObservableCollection<string>();
        string selectedCameraSerial;
        string selectedGrabber;
        /// <summary>
        /// Holds the rotation as text, one of the RotList values. GetSource parses it with
        /// int.Parse, so a null or non-numeric value fails there.
        /// </summary>
        string selectedRot;
        /// <summary>
        /// Chosen from PosList and written into CameraPosition.Position at the end of every
        /// GetSource read.
        /// </summary>
        int selectedPos;
        bool isFripHorizontal;
        bool isFripVertical;
        bool isValid;



        /// <summary>
        /// The order matters. PortNo and IsUse are assigned before the two callbacks are stored, so
        /// the initial use value fires neither callback. SetSource then fills the fields and the
        /// selector.
        /// </summary>
        public CameraPortInformationViewModel(Welbetor.LS.ICM.Models.ModelData.Schema.CameraPortInformation source, 
            int portNo, bool use,
            List<CameraPortInformation> cameraList,
            EMachineType machineType,
            EHandlingMachineType handlingMachineType,
            Validation validation, CameraUseChanged callback = null)
        {
            this.PortNo = portNo;
            this.IsUse = use;
            this.cameraUserChangedCallback = callback;
            this.callbackValidation = validation;
            this.SetSource(source, cameraList);
            // callbackValidation is already stored at this point, so this assignment runs
            // validation whenever the stored serial is not null.
            this.SelectedCameraSerial = source.CameraConnectionInfo.SerialNo;
            // "S.No.xxx" is treated as no serial chosen and is stored as null.
            if(this.SelectedCameraSerial.Equals("S.No.xxx"))
            {
                this.SelectedCameraSerial = null;
            }
            // The filter delegates are static, so the first instance picks them from its machine
            // type and later instances reuse them whatever their own type is.
            if (isUseCameraFunc == null || isUseGrabberFunc == null)
            {
                // Only the first construction decides the filters. For example, if the first port
                // is built for a Mounter, every later port, including an Inspection one, gets the
                // CQ lists: one camera and one grabber.
                if (machineType == EMachineType.Inspection)
                {
                    isUseCameraFunc = isUseCameraICM;
                    isUseGrabberFunc = isUseGrabberICM;
                }
                else if (machineType == EMachineType.Inspection && handlingMachineType == EHandlingMachineType.SS2000)
                {
                    isUseCameraFunc = isUseCameraSS2000;
                    isUseGrabberFunc = isUseGrabberSS2000;
                }
                else if (machineType == EMachineType.Mounter)
                {
                    isUseCameraFunc = isUseCameraCQ;
                    isUseGrabberFunc = isUseGrabberCQ;
                }
                else
                {
                    // Any other machine type gets the default filters, which forward to the
                    // Inspection lists.
                    isUseCameraFunc = isUseCameraDefault;
                    isUseGrabberFunc = isUseGrabberDefault;
                }
            }
        }

        public CameraSelectorViewModel CameraSelectorViewModel
        {
            get
            {
                return cameraSelectorViewModel;
            }
            set
            {
                cameraSelectorViewModel = value;
                RaisePropertyChanged(nameof(CameraSelectorViewModel));
            }
        }

        public int PortNo
        {
            get
            {
                return portNo;
            }
            set
            {
                portNo = value;
                RaisePropertyChanged(nameof(PortNo));
            }
        }

        public bool IsUse
        {
            get
            {
                return isUse;
            }
            set
            {
                // The equality check stops a repeated assignment of the same value from raising a
                // notification or either callback. The use callback runs before validation.
                if (isUse != value)
                {
                    isUse = value;
                    RaisePropertyChanged(nameof(IsUse));
                    if(cameraUserChangedCallback != null)
                    {
                        cameraUserChangedCallback(PortNo, value);
                    }
                    if(callbackValidation != null)
                    {
                        callbackValidation();
                    }
                }
            }
        }

        /// <summary>
        /// PortNo's setter raises no change notification for this property.
        /// </summary>
        public Visibility IsUseSelect
        {
            get
            {
                // Ports 1 and below cannot be toggled, so the use selector is hidden for them.
                if(this.PortNo <= 1)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Signatures for the static filters. Each one returns true when an enum member name should
        /// appear in its list.
        /// </summary>
        delegate bool isUseCamera(string cameraName);
        delegate bool isUseGrabber(string grabberName);

        /// <summary>
        /// showable camera list
        /// </summary>
        public List<string> CameraList
        {
            // A new list is built on every read, filtered by the machine-type delegate chosen in
            // the constructor.
            get
            {
                List<string> nameList = new List<string>();
                // Names come in the order Enum.GetNames returns them, which is sorted by
                // underlying value, not in the order of the filter's useList.
                foreach (string enumName in Enum.GetNames(typeof(CameraName)))
                {
                    // With the Inspection filter this keeps CL0010, CL0011, DCAM0008, DCAM0009,
                    // XIMEA0000 and ANDOR10.
                    if (isUseCameraFunc(enumName))
                    {
                        nameList.Add(enumName);
                    }
                }
                return nameList;
            }
        }

        /// <summary>
        /// Built the same way as CameraList but from GrabberName. With the Inspection filter it
        /// offers only DCAMGRABBER and ANDORSDK3GRABBER, so the CameraLink grabbers can be reached
        /// only through values loaded from a source or a preset.
        /// </summary>
        public List<string> GrabberList
        {
            get
            {
                List<string> nameList = new List<string>();
                foreach (string enumName in Enum.GetNames(typeof(GrabberName)))
                {
                    if (isUseGrabberFunc(enumName))
                    {
                        nameList.Add(enumName);
                    }

                }
                return nameList;
            }
        }
        

        /// <summary>
        /// Holds a CameraName member name as text. GetSource parses it with Enum.Parse, so a null
        /// or unknown name becomes an error shown by App.ShowError.
        /// </summary>
        public string SelectedCamera
        {
            get
            {
                return selectedCamera;
            }
            set
            {
                selectedCamera = value;
                RaisePropertyChanged(nameof(SelectedCamera));
            }
        }

        public string SelectedCameraSerial
        {
            get 
            {
                return selectedCameraSerial;
            }
            set 
            {
                selectedCameraSerial = value;
                // Validation runs only for a non-null serial; clearing the serial does not trigger
                // it.
                if(value != null)
                {
                    if (callbackValidation != null)
                    {
                        callbackValidation();
                    }
                }

                RaisePropertyChanged(nameof(SelectedCameraSerial));
            }
        }

        public ObservableCollection<string> SelectableCameraSerials
        {
            get
            {
                return selectableCameraSerials;
            }
            set
            {
                selectableCameraSerials = value;
                RaisePropertyChanged(nameof(SelectableCameraSerials));
            }
        }

        public string SelectedGrabber
        {
            get
            {
                return selectedGrabber;
            }
            set
            {
                selectedGrabber = value;
                RaisePropertyChanged(nameof(SelectedGrabber));
            }
        }

        /// <summary>
        /// Returns a fresh array on each read. The values are degrees written as strings so they
        /// match the text that SetSourceFromCamera produces from ImageRotation.Rotation.
        /// </summary>
        public string[] RotList
        {
            get
            {
                return new string[] { "0", "90", "180", "270" };
            }
        }

        public string SelectedRot
        {
            get
            {
                return selectedRot;
            }
            set
            {
                selectedRot = value;
                RaisePropertyChanged(nameof(SelectedRot));
            }
        }

        /// <summary>
        /// The only two positions offered for SelectedPos.
        /// </summary>
        public int[] PosList
        {
            get
            {
                return new int[] { 1, 2 };
            }
        }

        public int SelectedPos
        {
            get
            {
                return selectedPos;
            }
            set
            {
                selectedPos = value;
                RaisePropertyChanged(nameof(SelectedPos));
            }
        }

        /// <summary>
        /// Becomes HorizontalFrip of the ImageRotation built in GetSource.
        /// </summary>
        public bool IsFripHorizontal
        {
            get
            {
                return isFripHorizontal;
            }
            set
            {
                isFripHorizontal = value;
                RaisePropertyChanged(nameof(IsFripHorizontal));
            }
        }

        public bool IsFripVertical
        {
            get
            {
                return isFripVertical;
            }
            set
            {
                isFripVertical = value;
                RaisePropertyChanged(nameof(IsFripVertical));
            }
        }

        /// <summary>
        /// Getting this property rebuilds the capture settings from the current selections and
        /// checks that the camera is connected. On any failure the error is shown and the partly
        /// updated source is still returned.
        /// </summary>
        public override CameraPortInformation GetSource
        {
            get
            {
                try
                {
                    // The rotation is built first because every branch except the dummy attaches
                    // it. If SelectedRot cannot be parsed, the read fails here, before any source
                    // field has changed.
                    ImageRotation imageRotation = new ImageRotation
                    {
                        Rotation = int.Parse(SelectedRot),
                        HorizontalFrip = IsFripHorizontal,
                        VerticalFrip = IsFripVertical
                    };
                    // Both parses throw on a null or unknown name, and the outer catch shows that
                    // as a camera error.
                    CameraName camName = (CameraName)Enum.Parse(typeof(CameraName), SelectedCamera);
                    GrabberName grabberName = (GrabberName)Enum.Parse(typeof(GrabberName), SelectedGrabber);

                    // Always 0 here, so an ASAHI grabber is given COM5 on channel 1 and COM6 on
                    // channel 2.
                    int deviceId = 0;
                    // Written before any lookup, so the source keeps the new port number even when
                    // the read fails later.
                    _source.Number = this.PortNo;
                    // The channel follows the port number, so CameraLink grabbers accept only
                    // ports 1 and 2.
                    int channelId = _source.Number;

                    // The IMAGING and ASAHI grabbers share the CameraLink path, which replaces the
                    // parameter with one built from configuration files.
                    if (grabberName == GrabberName.IMAGINGGRABBER || 
                        grabberName == GrabberName.ASAHIGRABBER)
                    {
                        // ①CameraLinkGrabberの場合
                        GetCameraLinkParameter(imageRotation, camName, grabberName, deviceId, channelId, out DeviceInterfaceType deviceType, out DeviceInterfaceName deviceName);
                    }
                    else if (grabberName == GrabberName.DCAMGRABBER)
                    {
                        // ②DcamGrabberの場合
                        List<CameraParameter> cameraParameters;
                        try
                        {
                            // The first argument is passed as true, and the static IsDcamIPC picks
                            // the variant. When a KeyNotFoundException is caught, the empty list
                            // makes the search below find nothing, so the not-found error follows.
                            cameraParameters = CameraParameterFactory.GetDcamCameraParameter(true, IsDcamIPC);
                        }
                        catch (KeyNotFoundException)
                        {
                            // CameraParameterのデフォルト値引継ぎ例外。頻繁に起こるので特別にcatchしている。
                            cameraParameters = new List<CameraParameter>();
                        }

                        // Stays false when the list is empty or when no device's serial matches.
                        bool hasFind = false;
                        foreach (CameraParameter parameter in cameraParameters)
                        {
                            // Serials are compared without the "S.No." prefix; a null selection
                            // becomes "xxx", which is not expected to match a device.
                            string selectedSerial = (SelectedCameraSerial == null ? "S.No.xxx" : SelectedCameraSerial).Replace("S.No.", "");
                            // information="judge:OK, s/n: 27THBU009AE8BL0" ; こういうのがfileから読み込んだ値として入ってくる
                            string parameterSerial = parameter.Grabber.Dcam.information?.Split(',')?.ElementAt(2)?.Replace("S/N: ", "");
                            // string.Equals compares ordinally and case-sensitively. ElementAt(2)
                            // needs information to have at least three comma-separated pieces;
                            // otherwise its exception goes to the outer catch, not to the
                            // not-found branch.
                            if(string.Equals(selectedSerial, parameterSerial))
                            {
                                // The factory's object is assigned directly, and the rotation set
                                // next is written onto it.
                                _source.CameraParameter = parameter;
                                hasFind = true;
                                break;
                            }
                        }
                        // Runs whether or not a device matched; when nothing matched, the rotation
                        // goes onto the previous parameter.
                        _source.CameraParameter.ImageRotation = imageRotation; // rotationはIcmの独自設定であるためiniには含まれていない

                        // The rotation has already been written by this point, and the position
                        // assignment after the catch still runs on whatever parameter the source
                        // now holds.
                        if(!hasFind)
                        {
                            //サイクル条件設定で新規追加時にSelectedItem.Nameにある"xxx"が見つからない場合はnullです。
                            if (SelectedCameraSerial == null)
                            {
                                // With no serial chosen, the DCAM section is reset to an empty one
                                // before the error is raised.
                                _source.CameraParameter.Grabber.Dcam = new CameraParameter.Dcam();
                            }
                            // The outer handler catches this, so the getter shows the error and
                            // still returns _source instead of passing the exception on.
                            throw new ArgumentOutOfRangeException("Can't found: DCAM Device:" + camName.ToString());
                        }
                    }
                    else if (grabberName == GrabberName.ANDORSDK3GRABBER)
                    {
                        // ③AndorSDK3Grabberの場合
                        // note:Andor SDK3 Systemo将来的には増える可能性があるが、今はこれでやる。
                        List<CameraParameter> cameraParameters
                            = CameraParameterFactory.GetAndorSDK3CameraParameter();
                        // Andor devices are taken by position: port N uses the N-th parameter, so
                        // port 3 needs at least three devices.
                        if (cameraParameters.Count >= this.PortNo)
                        {
                            // Port 1 takes index 0. For example, with two Andor devices, PortNo 2
                            // takes index 1, while PortNo 3 goes to the error branch.
                            _source.CameraParameter = cameraParameters[this.PortNo - 1];
                            _source.CameraParameter.ImageRotation = imageRotation;
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("Can't found: Andor Device:" + camName.ToString());
                        }
                    }
                    else if (grabberName == GrabberName.DUMMY)
                    { 
                        // The dummy parameter receives no rotation from the current selections.
                        _source.CameraParameter = CameraParameterFactory.CreateDummyCameraParameter();
                    }
                    else
                    {
                        // Any GrabberName member that parses but has no branch above ends up here.
                        throw new ArgumentOutOfRangeException("Invalid GrabberName: " + grabberName.ToString());
                    }

                    // 指定の画像撮影装置、情報が見当たらない場合は接続したとみなさない。
                    var cameraParameter = _source.CameraParameter; 
                    // Every grabber that gets this far, including the dummy, must be reported as
                    // connected or the error below is raised.
                    bool isConnect = CameraAssignManager.Current.CameraHasConnected(_source);
                    if (!isConnect)
                    {
                        throw new InvalidOperationException("Can't connect to : " + _source.CameraParameterKey);
                    }
                }
                catch (Exception exc)
                {
                    // Every exception from the try block, including parse failures and the errors
                    // thrown above, is shown here and not rethrown.
                    App.ShowError("Camera Error", exc);
                }

                // Set after the catch, so the position is applied even when building the settings
                // failed.
                _source.CameraParameter.CameraPosition.Position = SelectedPos;

                // Callers get the same _source object on every read, changed in place, so the
                // return value alone does not show whether the read succeeded.
                return _source;
            }
        }

        /// <summary>
        /// Chooses the interface name, COM port and settings-file extension from the grabber and
        /// channel, then replaces _source.CameraParameter. Only channels 1 and 2 are accepted; any
        /// other channel throws before a parameter is created.
        /// </summary>
        private void GetCameraLinkParameter(ImageRotation rotation, CameraName cameraName, GrabberName grabberName, int deviceId, int channel, out DeviceInterfaceType deviceType, out DeviceInterfaceName deviceName)
        {
            deviceType = DeviceInterfaceType.CAMERALINK;
            string comPort = "";
            string fileType = "";

            if(grabberName == GrabberName.IMAGINGGRABBER)
            {
                deviceName = DeviceInterfaceName.IL_PLAYNE2MMF;
                if(channel == 1)
                {
                    // IMAGING grabber ports are fixed whatever the deviceId: channel 1 uses COM3
                    // and channel 2 uses COM4.
                    comPort = "COM3";
                }
                else if(channel == 2)
                {
                    comPort = "COM4";
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Invalid ChannelNo: " + channel.ToString());
                }
                fileType = ".ini";
            }
            else if (grabberName == GrabberName.ASAHIGRABBER)
            {
                deviceName = DeviceInterfaceName.ASAHI_ARAVIS;
                if (channel == 1)
                {
                    // Each device takes two consecutive COM ports: device 0 uses COM5 and COM6,
                    // device 1 uses COM7 and COM8.
                    comPort = "COM" + (2*deviceId+5);
                }
                else if (channel == 2)
                {
                    comPort = "COM" + (2 * deviceId + 6);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Invalid ChannelNo: " + channel.ToString());
                }
                fileType = ".dat";
            }
            else
            {
                // Any other grabber is refused with an exception before the factory is called.
                deviceName = DeviceInterfaceName.SYNERGY;
                throw new ArgumentOutOfRangeException("Invalid DeviceName: " + deviceName.ToString());
            }


            // Replaces the source's camera parameter; the settings file is named after the camera,
            // with .ini for the first grabber type and .dat for the second.
            _source.CameraParameter = CameraParameterFactory.CreateCameraLinkParameter(
                cameraName, CameraParameter.ECameraGainType.LowLight, FolderUtil.GetSystemConfiguration(true),
                CameraParameterFactory.GetCameraDirectoryOfRelativePath(cameraName), grabberName,
                deviceType, deviceName, deviceId, channel, comPort,
                "", CameraParameterFactory.GetFrameGrabberDirectoryOfRelativePath(grabberName, cameraName.ToString() + fileType), rotation);
        }

        /// <summary>
        /// Retrun true if all the setting is reasonable
        /// </summary>
        public bool IsValid
        {
            // Holds whatever value the owner assigns; this class never computes it.
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// Loads the preset list and wires UpdateCameraSettingAction, then copies the source into
        /// the fields and into the base class.
        /// </summary>
        public void SetSource(CameraPortInformation source, List<CameraPortInformation> cameraList)
        {
            this.CameraSelectorViewModel.SetSource(source, cameraList);
            // The action is attached after the selector has loaded, so loading the source does not
            // call UpdateCameraSetting.
            this.CameraSelectorViewModel.UpdateCameraSettingAction = this.UpdateCameraSetting;
            SetSourceFromCamera(source);
        }
        /// <summary>
        /// Requires the source's CameraParameter and its Camera, Grabber, ImageRotation and
        /// CameraPosition to be non-null. Used both for the first load and for preset switches.
        /// </summary>
        void SetSourceFromCamera(CameraPortInformation source)
        {
            // Stored as enum member names so they match the entries of CameraList and GrabberList
            // and can be parsed back in GetSource.
            this.SelectedCamera = source.CameraParameter.Camera.Name.ToString();
            this.SelectedGrabber = source.CameraParameter.Grabber.Name.ToString();
            this.SelectedRot = source.CameraParameter.ImageRotation.Rotation.ToString();
            this.IsFripHorizontal = source.CameraParameter.ImageRotation.HorizontalFrip;
            this.IsFripVertical = source.CameraParameter.ImageRotation.VerticalFrip;
            SelectedPos = source.CameraParameter.CameraPosition.Position;

            // Calls the base SetSource last so Refresh runs after all selection fields are filled
            // in.
            base.SetSource(source);
        }

        public void UpdateCameraSetting(CameraSelectorItemViewModel selectModel)
        {
            // Choosing Manual keeps the current field values; choosing a preset copies the
            // preset's settings into them, on a copy of the preset so ports never share it.
            if (!selectModel.IsManual)
            {
                // After this call _source is the object returned by GetInstance. PortNo, IsUse and
                // the serial are left as they were, and GetSource later writes PortNo into Number.
                SetSourceFromCamera(CameraPortInformation.GetInstance(selectModel.Camera.GetElement()));
            }
        }

        /// <summary>
        /// デフォルトの関数。
        /// </summary>
        static bool isUseCameraDefault(string cameraName)
        {
            // The default camera filter reuses the Inspection list unchanged.
            return isUseCameraICM(cameraName);
        }

        /// <summary>
        /// Builds a new list on every call, and CameraList calls this once for each enum member on
        /// each read.
        /// </summary>
        static bool isUseCameraICM(string cameraName)
        {
            List<string> useList = new List<string> {
                CameraName.CL0010.ToString() ,
                CameraName.CL0011.ToString() ,
                CameraName.DCAM0008.ToString() ,
                CameraName.DCAM0009.ToString() ,
                CameraName.XIMEA0000.ToString() ,
                CameraName.ANDOR10.ToString()
            };

            if (useList.Contains(cameraName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same list as the Inspection filter.
        /// </summary>
        static bool isUseCameraSS2000(string cameraName)
        {
            List<string> useList = new List<string> {
                CameraName.CL0010.ToString() ,
                CameraName.CL0011.ToString() ,
                CameraName.DCAM0008.ToString() ,
                CameraName.DCAM0009.ToString() ,
                CameraName.XIMEA0000.ToString() ,
                CameraName.ANDOR10.ToString()
            };

            if (useList.Contains(cameraName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mounter machines are offered only CL0010.
        /// </summary>
        static bool isUseCameraCQ(string cameraName)
        {
            List<string> useList = new List<string> {
                CameraName.CL0010.ToString()
            };

            if (useList.Contains(cameraName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared by all instances and set only once, by the first constructor to run.
        /// </summary>
        static isUseCamera isUseCameraFunc;

        /// <summary>
        /// The default grabber filter reuses the Inspection list.
        /// </summary>
        static bool isUseGrabberDefault(string grabberName)
        {
            return isUseGrabberICM(grabberName);
        }

        static bool isUseGrabberICM(string grabberName)
        {
            List<string> useList = new List<string> {
                GrabberName.DCAMGRABBER.ToString() ,
                GrabberName.ANDORSDK3GRABBER.ToString()
            };

            if (useList.Contains(grabberName))
            {
                return true;
            }
            return false;
        }

        static bool isUseGrabberSS2000(string grabberName)
        {
            List<string> useList = new List<string> {
                GrabberName.DCAMGRABBER.ToString() ,
                GrabberName.ANDORSDK3GRABBER.ToString()
            };

            if (useList.Contains(grabberName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mounter machines are offered only DCAMGRABBER.
        /// </summary>
        static bool isUseGrabberCQ(string grabberName)
        {
            List<string> useList = new List<string> {
                GrabberName.DCAMGRABBER.ToString()
            };

            if (useList.Contains(grabberName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigned together with isUseCameraFunc in the constructor; neither is reset anywhere in
        /// this class.
        /// </summary>
        static isUseGrabber isUseGrabberFunc;

        /// <summary>
        /// Passed to the DCAM parameter lookup; it is static, so changing it affects every port.
        /// </summary>
        public static bool IsDcamIPC { get; set; } = true;
    }
}
