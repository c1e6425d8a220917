/*
 * Drives a tip-rack handler: a live tip-rack camera, tip and buffer detection on captured frames,
 * tip-rack jogging and teaching, laser measurement of a calibration tip, dispenser reference
 * teaching, and dust-box and QR checks. Relay commands bound by the view call private methods that
 * drive the two device managers. Their can-execute checks read the shared flags IsSensorPrepared
 * and IsTeachingPrepared and the nullable detection values. The sensor workflow must run in order:
 * prepare (mount tip), measure (fill values), prepare teaching (needs X and Y), save reference,
 * then done (eject tip, clear both flags). SwitchTabEnabled locks the tabs and main menu while the
 * tip is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media.Imaging;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;

using Welbetor.LS.ICM.Analysis.TipImageAnalyzer;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.QRDataPublic;
using Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels;

using Bitmap = System.Drawing.Bitmap;
using Path = System.IO.Path;
using TIS.Imaging;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public partial class SS2kTipRackViewModel : GalaSoft.MvvmLight.ViewModelBase, IComPortChangable
    {
        #region " Contructor "

        /// <summary>
        /// Wires the camera into the view and hooks its events. TipRackCamera.GetDevice() must
        /// yield an ICImagingControl, because the event subscriptions below dereference
        /// ImagingControl straight away.
        /// </summary>
        public SS2kTipRackViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k, EquipmentProvider provider)
        {
            // Set the device manager.
            this.DeviceManager = deviceManager;
            // The second manager handles the SS2k handler axes, camera, laser sensor and utility
            // I/O. DeviceManager covers the microscope-side revolver, Z motor and stage used in
            // PrepTeachReferencePosition.
            this.HandlingDeviceManager = deviceManagerSS2k;

            // Set the equipment provider.
            this.EquipmentProvider = provider;

            // Set the Image Wnd
            this.SensorImage = new BitmapImage(new Uri(this.PathSensor, UriKind.Absolute));

            // Set ImagingControl and WindowsFormsHost
            this.ImagingControl = HandlingDeviceManager.TipRackCamera.GetDevice() as ICImagingControl;
            // Wraps the WinForms imaging control in a WindowsFormsHost so the WPF view can bind
            // FormsHost and show live video.
            this.FormsHost = new WindowsFormsHost() { Child = this.ImagingControl }; ;

            // Add events.
            this.ImagingControl.LivePrepared += new EventHandler(this.ImagingControl_LivePrepared);
            // LivePrepared and SizeChanged are forwarded to the camera wrapper by the two handlers
            // further down.
            this.ImagingControl.SizeChanged += new EventHandler(this.ImagingControl_SizeChanged);


            // Set the aovm.
            this.Aovm = new AdjustOverlayViewModel(deviceManagerSS2k);
        }

        #endregion

        #region " Properties "


        /// <summary>
        /// Provides RemoteDevice for Open/Close and the revolver, Z motor, stage and utility used
        /// when preparing the teaching position.
        /// </summary>
        public IDeviceManageable DeviceManager { get; set; }

        public IHandlingDeviceManageable HandlingDeviceManager { get; set; }

        /// <summary>
        /// Its Config.ObjectiveLenses list is searched by GetObjLensPos10x for the 10x objective.
        /// </summary>
        public EquipmentProvider EquipmentProvider { get; set; }

        /// <summary>
        /// Built in the constructor from the handling manager; the overlay dialog raised by
        /// AdjustOverlayCommand presumably binds to it.
        /// </summary>
        public AdjustOverlayViewModel Aovm { get; set; }

        private int selectedTabIndex = 0;
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                this.RaisePropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Holds the outcome of the last TryDetectTip call. ImageSizeError makes that method stop
        /// before the rack map is pushed to the rack control.
        /// </summary>
        private TipDetectionResult tipResult = TipDetectionResult.Unknown;
        public TipDetectionResult TipResult
        {
            get { return tipResult; }
            set
            {
                tipResult = value;
                this.RaisePropertyChanged("TipResult");
            }
        }

        /// <summary>
        /// Holds the outcome of the last TryDetectBuffer call. ImageSizeError likewise stops the
        /// buffer map update.
        /// </summary>
        private BufferDetectionResult bufferResult = BufferDetectionResult.Unknown;
        public BufferDetectionResult BufferResult
        {
            get { return bufferResult; }
            set
            {
                bufferResult = value;
                this.RaisePropertyChanged("BufferResult");
            }
        }

        private WindowsFormsHost formsHost;
        public WindowsFormsHost FormsHost
        {
            get { return this.formsHost; }
            private set
            {
                this.formsHost = value;
                this.RaisePropertyChanged("FormsHost");
            }
        }

        private ICImagingControl imagingControl;
        public ICImagingControl ImagingControl
        {
            get { return this.imagingControl; }
            private set
            {
                this.imagingControl = value;
                this.RaisePropertyChanged("ImagingControl");
            }
        }

        /// <summary>
        /// The frame grabbed by GetImageCommand. Tip and buffer detection read it through GetHicon,
        /// and their can-execute checks require it to be non-null.
        /// </summary>
        private Bitmap cameraImage;
        public Bitmap CameraImage
        {
            get { return this.cameraImage; }
            set
            {
                this.cameraImage = value;
                this.RaisePropertyChanged("CameraImage");
            }
        }


        /// <summary>
        /// Step size, in pulses, for the tip-rack jog commands. MoveRelatively negates it for the
        /// minus direction, so the default 100 gives +100 or -100.
        /// </summary>
        private int tipRackRelativePulse = 100;
        public int TipRackRelativePulse
        {
            get { return this.tipRackRelativePulse; }
            set
            {
                this.tipRackRelativePulse = value;
                this.RaisePropertyChanged("TipRackRelativePulse");
            }
        }

        /// <summary>
        /// Set only after PrepSensorAdjustment mounts the tip and initializes the laser, and
        /// cleared by EjectTip. It enables check, measure, done and prepare-teaching, and disables
        /// prepare-sensor so the tip is not mounted twice.
        /// </summary>
        private bool isSensorPrepared = false;
        public bool IsSensorPrepared
        {
            get { return isSensorPrepared; }
            set
            {
                this.isSensorPrepared = value;
                this.RaisePropertyChanged("IsSensorPrepared");
            }
        }

        /// <summary>
        /// Set at the end of a successful PrepTeachReferencePosition and cleared by EjectTip. It
        /// gates saving the reference position.
        /// </summary>
        private bool isTeachingPrepared = false;
        public bool IsTeachingPrepared
        {
            get { return isTeachingPrepared; }
            set
            {
                this.isTeachingPrepared = value;
                this.RaisePropertyChanged("IsTeachingPrepared");
            }
        }

        /// <summary>
        /// Laser reading taken in MeasureReference after the X-side search. Null means no
        /// successful measurement, which keeps PrepTeachCommand disabled. SaveLaserSensorParam
        /// calls .Value on it.
        /// </summary>
        private double? detectionXValue;
        public double? DetectionXValue
        {
            get { return detectionXValue; }
            set
            {
                this.detectionXValue = value;
                this.RaisePropertyChanged("DetectionXValue");
            }
        }
        /// <summary>
        /// Laser reading taken after the Y-side search. It is reset to null together with the other
        /// three detection values when either search fails.
        /// </summary>
        private double? detectionYValue;
        public double? DetectionYValue
        {
            get { return detectionYValue; }
            set
            {
                this.detectionYValue = value;
                this.RaisePropertyChanged("DetectionYValue");
            }
        }

        /// <summary>
        /// Dispenser Z pulse position read when the X-side search stopped. SaveLaserSensorParam
        /// writes it as SensorZPulseX.
        /// </summary>
        private int? detectionZPulseX;
        public int? DetectionZPulseX
        {
            get { return detectionZPulseX; }
            set
            {
                this.detectionZPulseX = value;
                this.RaisePropertyChanged("DetectionZPulseX");
            }
        }

        /// <summary>
        /// Dispenser Z pulse position read when the Y-side search stopped. SaveLaserSensorParam
        /// writes it as SensorZPulseY.
        /// </summary>
        private int? detectionZPulseY;
        public int? DetectionZPulseY
        {
            get { return detectionZPulseY; }
            set
            {
                this.detectionZPulseY = value;
                this.RaisePropertyChanged("DetectionZPulseY");
            }
        }

        /// <summary>
        /// Pack URI to an image resource in the EngineeringTool assembly. The constructor loads it
        /// into SensorImage with UriKind.Absolute, so the pack scheme must stay intact.
        /// </summary>
        private readonly string PathSensor = "pack://application:,,,/EngineeringTool;component/Resources/LaserSensor.png";
        private BitmapSource sensorImage;
        public BitmapSource SensorImage
        {
            get { return sensorImage; }
            set
            {
                this.sensorImage = value;
                this.RaisePropertyChanged("SensorImage");
            }
        }

        /// <summary>
        /// Display text set by GetDustBoxStatus, either "Exists" or "Not Found".
        /// </summary>
        private string dustBoxExist;
        public string DustBoxExist
        {
            get { return dustBoxExist; }
            set
            {
                this.dustBoxExist = value;
                this.RaisePropertyChanged("DustBoxExist");
            }
        }

        /// <summary>
        /// Display text set by GetDustBoxStatus, either "Full" or "Not full".
        /// </summary>
        private string dustBoxStatus;
        public string DustBoxStatus
        {
            get { return dustBoxStatus; }
            set
            {
                this.dustBoxStatus = value;
                this.RaisePropertyChanged("DustBoxStatus");
            }
        }

        /// <summary>
        /// Accumulated QR read results. It starts empty so the first UpdateReadLog entry gets no
        /// leading newline.
        /// </summary>
        private string readLogText = "";
        public string ReadLogText
        {
            get { return readLogText; }
            set
            {
                this.readLogText = value;
                this.RaisePropertyChanged("ReadLogText");
            }
        }

        /// <summary>
        /// Bound to the tab enabled state. It is only changed through SwitchTabEnabled, which also
        /// locks or releases the main menu.
        /// </summary>
        private bool tabEnabled = true;
        public bool TabEnabled
        {
            get { return tabEnabled; }
            set
            {
                tabEnabled = value;
                this.RaisePropertyChanged("TabEnabled");
            }
        }


        #endregion

        #region " Commands "

        #region //[Adjust Tabs]

        /// <summary>
        /// Each command below is created lazily on first get and cached in its backing field, so
        /// the view always binds to the same instance.
        /// </summary>
        private RelayCommand setDeviceCommand;
        public RelayCommand SetDeviceCommand
        {
            get
            {
                return this.setDeviceCommand ?? (this.setDeviceCommand = new RelayCommand(
                    () => { //execute
                        // Asks the camera wrapper to select the camera device; it is always
                        // enabled.
                        this.HandlingDeviceManager.TipRackCamera.SelectDevice();
                    },
                    () => { //can Execute
                        return true;
                    }
                    ));
            }
        }
        /// <summary>
        /// Starts live video with the overlay and front light set up first. It is enabled only when
        /// a valid device is not already running live, so it alternates with GetImageCommand.
        /// </summary>
        private RelayCommand startLiveCommand;
        public RelayCommand StartLiveCommand
        {
            get
            {
                return this.startLiveCommand ?? (this.startLiveCommand = new RelayCommand(
                    () => { //execute
                        //Update Camera Overlay
                        var param = DetectionParameters.LoadOrDefault();
                        // Detection parameters are reloaded on each start, so overlay changes
                        // saved elsewhere take effect on the next live start.
                        this.HandlingDeviceManager.TipRackCamera.UpdateOverlay(param);

                        //Turn on Front Light
                        this.HandlingDeviceManager.Utility.SetLED(OnOff.ON);
                        // Light intensity 5 is set after switching the LED on. GetImageCommand
                        // switches the LED off again after the grab.
                        this.HandlingDeviceManager.Utility.SetLEDIntensity(5);

                        //Camera start live
                        this.HandlingDeviceManager.TipRackCamera.StartLive();
                    },
                    () => { //can Execute
                        return this.ImagingControl.DeviceValid && !this.ImagingControl.LiveVideoRunning; }
                    ));
            }
        }
        /// <summary>
        /// Grabs one frame into CameraImage and switches the front light off. It is enabled only
        /// while live video is running.
        /// </summary>
        private RelayCommand getImageCommand;
        public RelayCommand GetImageCommand
        {
            get
            {
                return this.getImageCommand ?? (this.getImageCommand = new RelayCommand(
                    () => { //execute
                        this.CameraImage = this.HandlingDeviceManager.TipRackCamera.GetImage(true);
                        //Turn Off Front Light
                        this.HandlingDeviceManager.Utility.SetLED(OnOff.OFF);
                    },
                    () => { //can Execute
                        return this.ImagingControl.DeviceValid && this.ImagingControl.LiveVideoRunning; }
                    ));
            }
        }

        /// <summary>
        /// Runs GetImageCommand through its command object and then analyses CameraImage for tips.
        /// It is enabled only when a frame already exists and live video is stopped.
        /// </summary>
        private RelayCommand tryDetectTipCommand;
        public RelayCommand TryDetectTipCommand
        {
            get
            {
                return this.tryDetectTipCommand ?? (this.tryDetectTipCommand = new RelayCommand(
                    () => { //execute
                        GetImageCommand.Execute(null);
                        TryDetectTip();
                    },
                    () => { //can Execute
                        return this.HandlingDeviceManager.TipRackCamera.DeviceValid
                                && !this.HandlingDeviceManager.TipRackCamera.IsLiveRunning
                                && this.CameraImage != null;
                    }
                    ));
            }
        }
        /// <summary>
        /// Same capture-then-analyse pattern as tip detection, but it analyses the buffer area and
        /// updates the buffer control.
        /// </summary>
        private RelayCommand tryDetectBufferCommand;
        public RelayCommand TryDetectBufferCommand
        {
            get
            {
                return this.tryDetectBufferCommand ?? (this.tryDetectBufferCommand = new RelayCommand(
                    () => { //execute
                        GetImageCommand.Execute(null);
                        TryDetectBuffer();
                    },
                    () => { //can Execute
                        return this.HandlingDeviceManager.TipRackCamera.DeviceValid
                                && !this.HandlingDeviceManager.TipRackCamera.IsLiveRunning
                                && this.CameraImage != null;
                    }
                    ));
            }
        }

        /// <summary>
        /// Jogs the tip rack by -TipRackRelativePulse. The plus command below jogs by the positive
        /// value. Both are enabled whenever the camera device is valid.
        /// </summary>
        private RelayCommand relativeMoveMinusCommand;
        public RelayCommand RelativeMoveMinusCommand
        {
            get
            {
                return this.relativeMoveMinusCommand ?? (this.relativeMoveMinusCommand = new RelayCommand(
                    () => { //execute
                        MoveRelatively(false);
                    },
                    () => { //can Execute
                        return this.HandlingDeviceManager.TipRackCamera.DeviceValid;
                    }
                    ));
            }
        }
        private RelayCommand relativeMovePlusComand;
        public RelayCommand RelativeMovePlusCommand
        {
            get
            {
                return this.relativeMovePlusComand ?? (this.relativeMovePlusComand = new RelayCommand(
                    () => { //execute
                        MoveRelatively(true);
                    },
                    () => { //can Execute
                        return this.HandlingDeviceManager.TipRackCamera.DeviceValid;
                    }
                    ));
            }
        }

        /// <summary>
        /// Registers the current tip-rack position as teach point number param after an OK/Cancel
        /// confirmation. The view supplies the number through the command parameter, and Cancel
        /// leaves the unit untouched.
        /// </summary>
        private RelayCommand<int> teachingPositionCommand;
        public RelayCommand<int> TeachingPositionCommand
        {
            get
            {
                return this.teachingPositionCommand ?? (this.teachingPositionCommand = new RelayCommand<int>(
                    (int param) => { //execute
                        string messeage = $"Would you like to register the current position as #{Convert.ToInt32(param).ToString()} ?";
                        string caption = "Caution";
                        if (System.Windows.MessageBox.Show(messeage, caption, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK)
                        {
                            this.HandlingDeviceManager.TipRackUnit.SetTeachPos(param);
                        }
                    },
                    (int param) => { //can Execute
                        return this.HandlingDeviceManager.TipRackCamera.DeviceValid;
                    }
                    ));
            }
        }

        #endregion

        #region //[Adjust Overlay]

        /// <summary>
        /// Sends an empty notification with the AdjustOverlayToken.Show token. Whatever is
        /// registered on the messenger for that token opens the overlay adjustment UI.
        /// </summary>
        private RelayCommand adjustOverlayCommand;
        public RelayCommand AdjustOverlayCommand
        {
            get
            {
                return this.adjustOverlayCommand ?? (this.adjustOverlayCommand = new RelayCommand(
                    () => { //execute
                        this.MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(string.Empty), AdjustOverlayToken.Show);
                    },
                    () => { //can Execute
                        return true;
                    }
                    ));
            }
        }
        #endregion

        #region //[Setup Sensor]

        /// <summary>
        /// Mounts the calibration tip only after the user confirms it sits at A1. Disabled once
        /// IsSensorPrepared is set, so a second mount cannot start before DoneSensorCommand ejects
        /// the tip.
        /// </summary>
        private RelayCommand prepSensorCommand;
        public RelayCommand PrepSensorCommand
        {
            get
            {
                return this.prepSensorCommand ?? (this.prepSensorCommand = new RelayCommand(
                    () => {
                        //execute
                        if (IsSetReferenceTipAtA1() == true)
                        {
                            PrepSensorAdjustment();
                        }
                    },
                    () => { //can Execute
                        return !this.IsSensorPrepared;
                    }
                    ));
            }
        }
        /// <summary>
        /// Reads and shows the laser amplifier error text. It is available only while the sensor is
        /// prepared.
        /// </summary>
        private RelayCommand checkSensorCommand;
        public RelayCommand CheckSensorCommand
        {
            get
            {
                return this.checkSensorCommand ?? (this.checkSensorCommand = new RelayCommand(
                    () => { //execute
                        CheckAmpError();
                    },
                    () => { //can Execute
                        return this.IsSensorPrepared;
                    }
                    ));
            }
        }
        /// <summary>
        /// Runs the two-sided laser search in MeasureReference. It needs the prepared sensor and
        /// mounted tip.
        /// </summary>
        private RelayCommand measureReferenceCommand;
        public RelayCommand MeasureReferenceCommand
        {
            get
            {
                return this.measureReferenceCommand ?? (this.measureReferenceCommand = new RelayCommand(
                    () => { //execute
                        MeasureReference();
                    },
                    () => { //can Execute
                        return this.IsSensorPrepared;
                    }
                    ));
            }
        }

        #endregion

        #region //[Preparation Teaching]
        /// <summary>
        /// Needs a prepared sensor and both laser readings. CheckEquipment asks the user about the
        /// incubator and looks up the 10x lens, and any reported problem aborts before hardware
        /// moves.
        /// </summary>
        private RelayCommand prepTeachCommand;
        public RelayCommand PrepTeachCommand
        {
            get
            {
                return this.prepTeachCommand ?? (this.prepTeachCommand = new RelayCommand(
                    () => { //execute
                        var chkResult = CheckEquipment();

                        var rlt = chkResult.Item1;
                        if (rlt != String.Empty)
                        {
                            System.Windows.MessageBox.Show(rlt, "Check below.", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // .Value cannot fail here: CheckEquipment appends a message whenever the
                        // lens position is null, so an empty message implies a found position.
                        var pos10xLens = chkResult.Item2.Value;

                        PrepTeachReferencePosition(pos10xLens);
                    },
                    () => { //can Execute
                        return this.IsSensorPrepared && this.DetectionXValue != null && this.DetectionYValue != null;
                    }
                    ));
            }
        }
        #endregion

        #region //[Key Teaching]
        /// <summary>
        /// Saves the current dispenser position as reference. It is enabled only after
        /// PrepTeachReferencePosition has finished.
        /// </summary>
        private RelayCommand teachingReferencePositionCommand;
        public RelayCommand TeachingReferencePositionCommand
        {
            get
            {
                return this.teachingReferencePositionCommand ?? (this.teachingReferencePositionCommand = new RelayCommand(
                    () => { //execute
                        SaveReferencePosition();
                    },
                    () => { //can Execute
                        return this.IsTeachingPrepared;
                    }
                    ));
            }
        }
        #endregion

        #region //[Terminate]

        /// <summary>
        /// Ends the sensor workflow by ejecting the tip. Available while IsSensorPrepared is set;
        /// EjectTip clears both flags even if ejection throws.
        /// </summary>
        private RelayCommand doneSensorCommand;
        public RelayCommand DoneSensorCommand
        {
            get
            {
                return this.doneSensorCommand ?? (this.doneSensorCommand = new RelayCommand(
                    () => { //execute
                        EjectTip();
                    },
                    () => { //can Execute
                        return this.IsSensorPrepared; ;
                    }
                    ));
            }
        }

        #endregion

        #region  //[Confirm sensor]
        /// <summary>
        /// The three commands in this group are always enabled and do not depend on the sensor
        /// workflow flags.
        /// </summary>
        private RelayCommand getDustBoxStatusCommand;
        public RelayCommand GetDustBoxStatusCommand
        {
            get
            {
                return this.getDustBoxStatusCommand ?? (this.getDustBoxStatusCommand = new RelayCommand(
                    () => { //execute
                        GetDustBoxStatus();
                    },
                    () => { //can Execute
                        return true;
                    }
                    ));
            }
        }
        private RelayCommand readCodeCommand;
        public RelayCommand ReadCodeCommand
        {
            get
            {
                return this.readCodeCommand ?? (this.readCodeCommand = new RelayCommand(
                    () => { //execute
                        ReadCode();
                    },
                    () => { //can Execute
                        return true;
                    }
                    ));
            }
        }
        private RelayCommand clearLogCommand;
        public RelayCommand ClearLogCommand
        {
            get
            {
                return this.clearLogCommand ?? (this.clearLogCommand = new RelayCommand(
                    () => { //execute
                        ClearReadLog();
                    },
                    () => { //can Execute
                        return true;
                    }
                    ));
            }
        }

        #endregion

        #endregion

        #region " Functions "

        /// <summary>
        /// Keeps tab state and the main menu in step: false disables TabEnabled and locks the menu
        /// of the current EngineeringToolViewModel, true releases both.
        /// </summary>
        private void SwitchTabEnabled(bool enable)
        {
            TabEnabled = enable;

            if (enable == true)
            {
                EngineeringToolViewModel.Current.ReleaseMenuItem();
            }
            else
            {
                EngineeringToolViewModel.Current.LockMenuItem();
            }
        }

        /// <summary>
        /// Forwards the control's LivePrepared event to the camera wrapper so it can prepare the
        /// live display.
        /// </summary>
        private void ImagingControl_LivePrepared(object sender, EventArgs e)
        {
            this.HandlingDeviceManager.TipRackCamera.LivePrepare();
        }

        /// <summary>
        /// The size change is passed on only when the control is not using its default live display
        /// sizing.
        /// </summary>
        private void ImagingControl_SizeChanged(object sender, EventArgs e)
        {
            if (!this.ImagingControl.LiveDisplayDefault)
            {
                this.HandlingDeviceManager.TipRackCamera.SizeChange();
            }
        }

        /// <summary>
        /// The sign comes from the jog direction. With TipRackRelativePulse 250, plus sends 250 and
        /// minus sends -250 to SetMovePlus.
        /// </summary>
        private void MoveRelatively(bool isPositive)
        {
            int offset = isPositive ? this.TipRackRelativePulse : -this.TipRackRelativePulse;

            this.HandlingDeviceManager.TipRackUnit.SetMovePlus(offset);
        }

        /// <summary>
        /// Builds a fresh detector from the saved or default parameters for every call. It analyses
        /// CameraImage with fixed tip offset 5 and black offset 10, then pushes the detected rack
        /// map to the current TipRackControlViewModel.
        /// </summary>
        private void TryDetectTip()
        {
            var param = DetectionParameters.LoadOrDefault();
            TipDetectorReference detector = new TipDetectorReference();
            detector.SetParameter(param);
            this.TipResult = detector.AnalyzeTipImage(this.CameraImage.GetHicon(), ShowedKind.Original, tipOffset: 5, blackOffset: 10);
            // A size error shows the expected frame size and returns, so the rack control keeps
            // its previous map.
            if (this.TipResult == TipDetectionResult.ImageSizeError)
            {
                System.Windows.MessageBox.Show("Invalid image size. 1280 x 960 is valid.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            var instance = TipRackControlViewModel.GetCurrentInstance();
            List<SS2kTipInfo> map = detector.GetTipRackMap();
            instance.UpdateControl(map);
        }
        /// <summary>
        /// Same flow as TryDetectTip, with buffer offset 5 and left/right initial angle 4. The
        /// buffer map goes to the current BufferControlViewModel instance.
        /// </summary>
        private void TryDetectBuffer()
        {
            var param = DetectionParameters.LoadOrDefault();
            TipDetectorReference detector = new TipDetectorReference();
            detector.SetParameter(param);
            this.BufferResult = detector.AnalyzeBufferImage(this.CameraImage.GetHicon(), bufferOffset: 5, leftRightInitialAngle: 4);
            if (this.BufferResult == BufferDetectionResult.ImageSizeError)
            {
                System.Windows.MessageBox.Show("Invalid image size. 1280 x 960 is valid.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            var instance = BufferControlViewModel.GetCurrentInstance();
            var map = detector.GetBufferMap();
            instance.UpdateControl(map);

        }

        /// <summary>
        /// In this method, sensor searches for tip at A1 position.
        /// </summary>
        private void PrepSensorAdjustment()
        {
            // Tabs and menu are locked before any motion. On success they stay locked while the
            // tip is held, until PrepTeachReferencePosition or EjectTip releases them.
            this.SwitchTabEnabled(false);

            // Order matters: bright field off, tip mounted from row A at the setup position, then
            // the laser initialized. IsSensorPrepared is set only if all three succeed.
            try
            {
                this.HandlingDeviceManager.BrightField.SetPower(OnOff.OFF);

                //Mount tip at A1
                this.HandlingDeviceManager.MountTip(DispenserYPosition.TipRowA, TipRackPosition.TipSetup);

                //Initialize laser sensor
                this.HandlingDeviceManager.LaserSensor.InitializeSensor();

                this.IsSensorPrepared = true;
            }
            catch (Exception ex)
            {
                // On failure the lock is undone and the flag stays false, so PrepSensorCommand can
                // be retried. The inner exception's message is preferred when present.
                this.SwitchTabEnabled(true);
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //Check ampError (this is for Tip Rack order)
        private void CheckAmpError()
        {
            try
            {
                // Errors here only produce a message box. No state or flag changes, so the check
                // can be repeated freely.
                var result = this.HandlingDeviceManager.LaserSensor.ReadAmpError();
                System.Windows.MessageBox.Show(result,
                "Result", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// A reading reference position at A1 position
        /// </summary>
        private void MeasureReference()
        {
            // Measures the calibration tip from two sides. The dispenser is lifted and moved to
            // the stored sensor spot, then descends until the laser trips for X. After backing
            // off, X returns to the sensor position and a second descent measures Y. The finally
            // block always parks the axes and powers the laser down, whatever the outcome.
            try
            {
                //Move Dispenser Z up
                this.HandlingDeviceManager.DispenserZ.SetPosition(DispenserZPosition.Safety);

                //Turn on sensor power.
                this.HandlingDeviceManager.Utility.SetSensorPower(SensorID.LaserPower, OnOff.ON);
                // LaserStop(OFF) here and LaserStop(ON) in the finally block bracket the
                // measurement, so the laser is not left active after an exception.
                this.HandlingDeviceManager.LaserSensor.LaserStop(OnOff.OFF);

                //Load from data module.
                var param = new LaserSensorParameter(isLoadSetting: true);
                // The loaded SearchRange is used as the pulse range for the first descent; the
                // variable name does not mean a sign.
                int direction = param.SearchRange;


                // move sensor spot location to tip.
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                this.HandlingDeviceManager.DispenserY.SetMove(param.PosY);
                this.HandlingDeviceManager.DispenserX.SetMove(param.PosX);
                this.HandlingDeviceManager.DispenserZ.SetMove(param.PosZ);
                // The 200 ms pause lets the axes settle before the first sensor reading.
                System.Threading.Thread.Sleep(200);

                //decending sensor to detection tip.
                SearchTipWithLaserSensorBase(direction, out var sensorPos, out var find);

                // exception process
                if (!find)
                {
                    // All four values are cleared together, so PrepTeachCommand cannot run on a
                    // half-finished or stale measurement.
                    this.DetectionXValue = null;
                    this.DetectionYValue = null;
                    this.DetectionZPulseX = null;
                    this.DetectionZPulseY = null;
                    throw new Exception("Not find the tip with Laser Sensor At X-Position");

                }
                //Sensor got origin for X of the tip.
                this.DetectionZPulseX = this.HandlingDeviceManager.DispenserZ.GetMove();
                // After recording Z the dispenser steps 1000 pulses further down before the laser
                // value is read as DetectionXValue.
                this.HandlingDeviceManager.DispenserZ.SetMovePlus(1000);

                {// get sensor value
                    var sensorValue = this.HandlingDeviceManager.LaserSensor.GetValue();
                    this.DetectionXValue = sensorValue;

                }

                // calculate offset to search into wall around Y
                int offset = 20000 > sensorPos ? -sensorPos : -20000;
                this.HandlingDeviceManager.DispenserZ.SetMovePlus(offset);
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                System.Threading.Thread.Sleep(200);

                // descending sencor for Y
                SearchTipWithLaserSensorBase(direction - (sensorPos + offset), out sensorPos, out find);


                // exception process.
                if (!find)
                {
                    this.DetectionXValue = null;
                    this.DetectionYValue = null;
                    this.DetectionZPulseX = null;
                    this.DetectionZPulseY = null;
                    throw new Exception("Not find the tip with Laser Sensor At Y-Position");
                }

                this.DetectionZPulseY = this.HandlingDeviceManager.DispenserZ.GetMove();
                this.HandlingDeviceManager.DispenserZ.SetMovePlus(1000);

                {//get sensor value
                    var sensorValue = this.HandlingDeviceManager.LaserSensor.GetValue();
                    this.DetectionYValue = sensorValue;
                }

                string caption = "Save Reference X/Y";
                if (System.Windows.MessageBox.Show("Would you like to save the X and Y value ?", caption,
                    MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // Saving is optional; declining keeps the values in memory, which is enough
                    // for PrepTeachCommand.
                    SaveLaserSensorParam();
                }
            }
            catch (RemoteDeviceBaseCommandException rEx)
            {
                // Only device command failures re-enable the tabs here. Other exceptions,
                // including a failed search, just show the message and leave the lock as it was.
                this.SwitchTabEnabled(true);
                System.Windows.MessageBox.Show((rEx.InnerException != null) ? rEx.InnerException.Message : rEx.Message,
                                        "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                                        "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success and failure, so the dispenser always ends at the safe Z height
                // and sensor X position with the laser stopped and unpowered.
                this.HandlingDeviceManager.DispenserZ.SetPosition(DispenserZPosition.Safety);
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                this.HandlingDeviceManager.LaserSensor.LaserStop(OnOff.ON);
                this.HandlingDeviceManager.Utility.SetSensorPower(SensorID.LaserPower, OnOff.OFF);
            }
        }

        /// <summary>
        /// Finds the laser edge by a coarse-to-fine bracket. Each stage steps Z by its pulse until
        /// CheckValue equals the stage's target state. The targets alternate false/true with
        /// alternating direction and halving steps (8000, -4000, 2000, -1000, 500), ending within a
        /// 500-pulse step. findLengthPulse returns the net Z movement; find tells whether the last
        /// stage reached its state.
        /// </summary>
        private void SearchTipWithLaserSensorBase(int laserRange, out int findLengthPulse, out bool find)
        {
            // getting first sensor value
            var sensorValue = this.HandlingDeviceManager.LaserSensor.GetValue();
            // baseValue is true when the sensor already reads false at the start. The coarse stage
            // looks for false, so it is skipped and the search begins backing up with -4000 steps.
            bool baseValue = !this.HandlingDeviceManager.LaserSensor.CheckValue();

            findLengthPulse = 0;
            find = false;

            // setup loop
            var loopCounts = new List<int>() { laserRange / 8000, 5, 4, 4, 4 };
            var pulses = new List<int>() {  8000, -4000, 2000, -1000, 500 };
            var states = new List<bool>() { false, true, false, true, false };

            // approching the tip
            for (int loop = (baseValue == true ? 1 : 0); loop < loopCounts.Count; loop++)
            {
                // find is reset per stage, so it reports only whether the latest stage met its
                // target state.
                find = false;
                for (int i = 0; i < loopCounts[loop]; i++)
                {
                    sensorValue = this.HandlingDeviceManager.LaserSensor.GetValue();
                    if (this.HandlingDeviceManager.LaserSensor.CheckValue() == states[loop])
                    {
                        find = true;
                        break;
                    }
                    // The move happens only after a reading misses the target state, so
                    // findLengthPulse counts just the steps actually taken. Example: three misses
                    // in stage 0 add 24000.
                    this.HandlingDeviceManager.DispenserZ.SetMovePlus(pulses[loop]);
                    findLengthPulse += pulses[loop];
                }

                if (find == false)
                {
                    // If a stage uses up its step count without reaching its state, the remaining
                    // finer stages are abandoned and find stays false.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the tip to row A at the setup position and raises the TSH shutter. The finally
        /// block clears both workflow flags and unlocks the UI even if either step throws.
        /// </summary>
        private void EjectTip()
        {
            try
            {
                //Release Tip at A1
                this.HandlingDeviceManager.ReleaseTipAtRack(DispenserYPosition.TipRowA, TipRackPosition.TipSetup);

                //TSH Shutter Up
                this.HandlingDeviceManager.TSHShuter.SetPosition(TSHShutterPosition.Up);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                this.IsSensorPrepared = false;
                this.IsTeachingPrepared = false;
                this.SwitchTabEnabled(true);
            }
        }


        /// <summary>
        /// Moves the microscope and handler into the teaching pose. The revolver is switched to the
        /// 10x lens only if needed, raising Z first before turning it. Z goes near the objective,
        /// the stage to the objective place, and the heater and shutter down. The dispenser then
        /// reaches the tip position through the safe height, sensor X and door-open Y.
        /// </summary>
        private void PrepTeachReferencePosition(int pos10xLens)
        {
            try
            {
                // Z is raised before turning the revolver, so the objective does not rotate at
                // working height.
                if (DeviceManager.DeviceMSRevolver.GetPos() != pos10xLens)
                {
                    this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.Up);
                    this.DeviceManager.DeviceMSRevolver.SetPos(pos10xLens);
                }

                //Move Z to near the bottm of 10 x angle.
                this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.ObjectiveN2);
                this.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.ObjectivePlace);

                //TSH and TSHShutter down
                this.HandlingDeviceManager.TopStageHeater.SetPosition(TSHPosition.TspUnder);
                this.HandlingDeviceManager.TSHShuter.SetPosition(TSHShutterPosition.Dwon);

                // calcurate Z pulse of teaching position.
                var offset = this.DeviceManager.DeviceUtility.GetObjLensObsPlus(pos10xLens);
                // The teaching height is the lens observation pulse plus a fixed 20000. An
                // observation value of 150000 sends Z to 170000.
                offset += 20000;

                // Move Z to teaching point.
                this.DeviceManager.DeviceZMotor.SetMove(offset);

                //Pool TIP
                this.HandlingDeviceManager.DispenserZ.SetPosition(DispenserZPosition.Safety);
                // X returns to the sensor position before Y moves to the door-open position and X
                // moves to the tip position, so the axes travel one at a time from the safe
                // height.
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                this.HandlingDeviceManager.DispenserY.SetPosition(DispenserYPosition.PosOpenDoor);
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionTip);

                System.Windows.MessageBox.Show("Then, follow the manual.", "The preparation is done.",
                MessageBoxButton.OK, MessageBoxImage.Information);

                // Tabs are unlocked only after the user acknowledges the message, and
                // IsTeachingPrepared then enables the save command.
                this.SwitchTabEnabled(true);

                this.IsTeachingPrepared = true;

            }
            catch (RemoteDeviceBaseCommandException rEx)
            {
                // Device command failures unlock the tabs; other exceptions only report, and
                // IsTeachingPrepared stays false in both cases.
                this.SwitchTabEnabled(true);
                System.Windows.MessageBox.Show((rEx.InnerException != null) ? rEx.InnerException.Message : rEx.Message,
                                        "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        // In State before key teach
        #region " In State before key teach "

        /// <summary>
        /// This method checks the equipment for key teach.
        /// </summary>
        /// <returns>2values. first : check result ( if null value is returned, success), second 10xlens's zpos</returns>
        private Tuple<string, int?> CheckEquipment()
        {
            // 1. check incubator is empty.
            string result = string.Empty;
            // Answering No adds a bullet line rather than returning, so the user sees every failed
            // check in one message.
            if (System.Windows.MessageBox.Show("Is it empty in incubaotr ?",
               "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                result += "・Don't set anything in incubator." + Environment.NewLine;
            }

            //2. check the 10x objective lens is attached
            var lens10xPos = GetObjLensPos10x();
            // No 10x lens in the configuration also adds a line, so an empty result string always
            // comes with a non-null position.
            if (lens10xPos == null)
            {
                result += "・The objective lens（10x）is not attached." + Environment.NewLine;
            }

            // Item1 holds the accumulated problem lines, empty when both checks pass. Item2 holds
            // the 10x revolver position, or null when no 10x lens is configured.
            return new Tuple<string, int?>(result, lens10xPos);
        }

        /// <summary>
        /// This method returns whether user is agreed to set reference tip at A1 Position.
        /// </summary>
        /// <returns></returns>
        private bool IsSetReferenceTipAtA1()
        {
            string caption = "Caution";
            var ret = System.Windows.MessageBox.Show("The calibration tip is set at A1?",
                caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            // Only an explicit Yes counts as agreement; No leaves the sensor preparation
            // unstarted.
            return ret == MessageBoxResult.Yes;
        }

        /// <summary>
        /// This method gets the revolver position of 10x lens.
        /// </summary>
        /// <returns></returns>
        private int? GetObjLensPos10x()
        {
            // Returns the revolver position of the first configured lens with magnification 10, or
            // null if none matches.
            foreach (ObjectiveLens obj in this.EquipmentProvider.Config.ObjectiveLenses)
            {
                if (obj.Magnification == 10)
                {
                    return obj.RevolverPosition;
                }
            }

            return null;
        }

        #endregion

        // After key teach 
        #region " After key teach "

        /// <summary>
        /// This method saves the value of laser sensor.
        /// </summary>
        private void SaveReferencePosition()
        {
            // The preview reads the live dispenser positions and shows where each will be stored.
            // The target position numbers come from the enum values cast to int.
            string message = "Would you like to write / teach below value to file / memory ?" + Environment.NewLine;
            message += "Dispenser Z : " + this.HandlingDeviceManager.DispenserZ.GetMove().ToString() + " → LaserCalibration.xml" + Environment.NewLine;
            message += "Dispenser X : " + this.HandlingDeviceManager.DispenserX.GetMove().ToString() + " → Dispenser X （Pos # " + ((int)DispenserXPosition.PositionTip).ToString() + "）" + Environment.NewLine;
            message += "Dispenser Y : " + this.HandlingDeviceManager.DispenserY.GetMove().ToString() + " → Dispenser Y （Pos # " + ((int)DispenserYPosition.PosOpenDoor).ToString() + "）" + Environment.NewLine;
            message += "（If you click 'OK', also execute 'SYS_SAVEMEM,1' command.）";

            // No aborts without writing anything.
            if (System.Windows.MessageBox.Show(message,
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            //Save value to memory and data module.
            try
            {
                LaserSensorCalibraion laserSensor = new LaserSensorCalibraion();

                // Z is read again here rather than reused from the preview text; only
                // ReferenceZPulse is set on the new calibration object before saving.
                int val = this.HandlingDeviceManager.DispenserZ.GetMove();
                laserSensor.ReferenceZPulse = val;
                laserSensor.SaveParamToXml();

                // X and Y are taught into their named positions on the controller, then memory is
                // saved for the master and slave channels.
                this.HandlingDeviceManager.DispenserX.SetTeachPos(DispenserXPosition.PositionTip);
                this.HandlingDeviceManager.DispenserY.SetTeachPos(DispenserYPosition.PosOpenDoor);
                this.HandlingDeviceManager.Utility.SaveMemory(MemoryCh.MaterAndSlave);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This method saves the sensor value to file.
        /// </summary>
        private void SaveLaserSensorParam()
        {
            // Precondition: all four detection values must be non-null, because .Value is called
            // on each. MeasureReference only reaches this call after both searches succeeded.
            LaserSensorCalibraion laserSensor = new LaserSensorCalibraion();
            laserSensor.SensorValueX = this.DetectionXValue.Value;
            laserSensor.SensorValueY = this.DetectionYValue.Value;
            laserSensor.SensorZPulseX = this.DetectionZPulseX.Value;
            laserSensor.SensorZPulseY = this.DetectionZPulseY.Value;
            laserSensor.SaveParamToXml();
        }
        #endregion

        // check sensor
        #region " Check Sensor "

        /// <summary>
        /// This method gets the status of dust box.
        /// </summary>
        private void GetDustBoxStatus()
        {
            try
            {
                var device = this.HandlingDeviceManager.Utility;
                // The existence sensor reads OFF when the box is present, so OFF maps to "Exists";
                // the line-over sensor reads ON when full.
                this.DustBoxExist = device.GetDigitalSensorStatus(DigitalSensorID.DustBoxExist) == OnOff.OFF ? "Exists" : "Not Found";
                this.DustBoxStatus = device.GetDigitalSensorStatus(DigitalSensorID.DustBoxLineOver) == OnOff.ON ? "Full" : "Not full";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This method reads the barcode and converts it.
        /// </summary>
        private void ReadCode()
        {
            // Every outcome, success or failure, ends as one entry in the read log, so the user
            // sees each attempt.
            var sb = new System.Text.StringBuilder();
            try
            {
                var readed = this.HandlingDeviceManager.ReadQRCode();
                // A null or empty read is turned into an exception so it takes the same logging
                // path as a decrypt failure.
                if (string.IsNullOrEmpty(readed))
                {
                    // qr code is invalid.
                    throw new Exception("Failed to read the QR code.");
                }

                //qr code decrypt.
                var result = QRDataDecrypter.Decrypt(readed);
                // A false Result carries its own error text, which becomes the logged entry.
                if (!result.Result)
                {
                    throw new Exception(result.ErrorMessage);
                }

                //succeeded
                sb.AppendLine($"Read\t: {readed}");
                sb.Append($"Decrypt\t: {result.DecryptData}");
            }
            catch (Exception ex)
            {
                var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                sb.Append(message);
            }

            this.UpdateReadLog(sb.ToString());
        }

        /// <summary>
        /// This method clears the log string for reading.
        /// </summary>
        private void ClearReadLog()
        {
            this.ReadLogText = "";
        }

        /// <summary>
        /// This method updates the log string for reading.
        /// </summary>
        /// <param name="newLogText"></param>
        private void UpdateReadLog(string newLogText)
        {
            // A newline goes between entries, never before the first; after ClearReadLog the next
            // entry starts the log fresh.
            if (string.IsNullOrEmpty(this.ReadLogText))
            {
                this.ReadLogText = newLogText;
            }
            else
            {
                this.ReadLogText += Environment.NewLine + newLogText;
            }
        }
        #endregion

        // com port
        #region " Com Port "

        /// <summary>
        /// This method checks to be connected to the both of devices.
        /// </summary>
        /// <returns></returns>
        public bool CheckConnection()
        {
            // Delegates to the shared check in SS2kFirmViewModel, passing both managers so either
            // connection can fail the check.
            return SS2kFirmViewModel.CheckConnection(this.DeviceManager, this.HandlingDeviceManager);
        }

        /// <summary>
        /// This method close the device connection.
        /// </summary>
        public void Close()
        {
            // Each connection is closed independently and only if open, so calling Close twice is
            // harmless at this level.
            if (this.DeviceManager.RemoteDevice.IsOpened == true)
            {
                this.DeviceManager.RemoteDevice.Close();
            }

            if (this.HandlingDeviceManager.RemoteDevice.IsOpened == true)
            {
                this.HandlingDeviceManager.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// This method reopens the device connection if it is closed.
        /// </summary>
        public void Open()
        {
            // Reopens only connections that report closed; an already-open link is left alone.
            if (this.DeviceManager.RemoteDevice.IsOpened == false)
            {
                this.DeviceManager.RemoteDevice.ReOpen();
            }

            if (this.HandlingDeviceManager.RemoteDevice.IsOpened == false)
            {
                this.HandlingDeviceManager.RemoteDevice.ReOpen();
            }
        }
        #endregion

        // ver 1.2.0
        #region " Laser sensor ranage check "

        private void StartRangeCheck()
        {
            // Checks the laser search range at two points and writes the samples as CSV. The
            // output folder sits on the desktop, named by a yyyyMMdd_HHmmss stamp directly
            // followed by sensor_test. The same timestamp prefixes each CSV file name, so files
            // from one run share a folder and differ only by suffix.
            var current = DateTime.Now;

            string baseDirectoryPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
                current.ToString("yyyyMMdd_HHmmss") + "sensor_test");

            try
            {
                //Turn on sensor power.
                this.HandlingDeviceManager.Utility.SetSensorPower(SensorID.LaserPower, OnOff.ON);
                this.HandlingDeviceManager.LaserSensor.LaserStop(OnOff.OFF);

                //Load from data module.
                var tipParam = new TipDetectionParameters();
                tipParam.SwitchParameter(SamplingTipType.Type01);
                int offset = 1000;

                // Number of 1000-pulse steps in the descent; a LaserRange of 40000 allows 40
                // steps.
                int searchRange = tipParam.LaserRange / offset;
                var param = new LaserSensorParameter(isLoadSetting: true);

                // move sensor spot location to tip.
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                this.HandlingDeviceManager.DispenserY.SetMove(param.PosY);
                this.HandlingDeviceManager.DispenserX.SetMove(param.PosX);
                this.HandlingDeviceManager.DispenserZ.SetMove(param.PosZ);
                System.Threading.Thread.Sleep(200);


                Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>> firstResult = null;
                for (int i = 0; i < searchRange; i++)
                {
                    // check blue sensor
                    this.HandlingDeviceManager.LaserSensor.GetValue();
                    // A false check marks the first detection. The dispenser then moves 5000
                    // further before the X/Y range test and CSV output, and the loop ends. If it
                    // never trips within searchRange steps, firstResult stays null.
                    if (this.HandlingDeviceManager.LaserSensor.CheckValue() == false)
                    {
                        this.HandlingDeviceManager.DispenserZ.SetMovePlus(5000);
                        firstResult = this.TestTipSearchRangeXY(20, 20, 10, 30, 50);

                        // save data for first point.
                        this.SaveSensorRangeCheckResult(firstResult.Item1, Path.Combine(baseDirectoryPath, current.ToString("yyyyMMdd_HHmmss") + "_first_pointX.csv"));
                        this.SaveSensorRangeCheckResult(firstResult.Item2, Path.Combine(baseDirectoryPath, current.ToString("yyyyMMdd_HHmmss") + "_first_pointY.csv"));

                        break;
                    }

                    this.HandlingDeviceManager.DispenserZ.SetMovePlus(offset);
                }

                // X returns to the sensor position, then the second descent continues from the
                // current Z height rather than from the start.
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                System.Threading.Thread.Sleep(200);

                Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>> sencondResult = null;
                // Becomes true after any step is taken in the second loop. The extra 5000-pulse
                // move is applied only if the edge was reached after moving, not at the very first
                // reading.
                bool isFirstWhiteLine = false;

                for (int i = 0; i < searchRange; i++)
                {
                    // check blue sensor
                    this.HandlingDeviceManager.LaserSensor.GetValue();
                    if (this.HandlingDeviceManager.LaserSensor.CheckValue() == false)
                    {
                        // move stage longely if white line was found when this process executed.
                        if (isFirstWhiteLine == true)
                        {
                            this.HandlingDeviceManager.DispenserZ.SetMovePlus(5000);
                        }

                        sencondResult = this.TestTipSearchRangeXY(20, 20, 10, 30, 50);

                        // save data for second point.
                        this.SaveSensorRangeCheckResult(sencondResult.Item1, Path.Combine(baseDirectoryPath, current.ToString("yyyyMMdd_HHmmss") + "_second_pointX.csv"));
                        this.SaveSensorRangeCheckResult(sencondResult.Item2, Path.Combine(baseDirectoryPath, current.ToString("yyyyMMdd_HHmmss") + "_second_pointY.csv"));
                        break;
                    }

                    this.HandlingDeviceManager.DispenserZ.SetMovePlus(offset);
                    isFirstWhiteLine = true;
                }

                // Either result may be null here; ShowMessage prints empty ranges for a missing
                // point.
                this.ShowMessage(firstResult, sencondResult);
            }
            catch (RemoteDeviceBaseCommandException rEx)
            {
                System.Windows.MessageBox.Show((rEx.InnerException != null) ? rEx.InnerException.Message : rEx.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Same clean-up as MeasureReference: axes parked and laser stopped and powered off
                // regardless of how the check ended.
                this.HandlingDeviceManager.DispenserZ.SetPosition(DispenserZPosition.Safety);
                this.HandlingDeviceManager.DispenserX.SetPosition(DispenserXPosition.PositionSensorX);
                this.HandlingDeviceManager.LaserSensor.LaserStop(OnOff.ON);
                this.HandlingDeviceManager.Utility.SetSensorPower(SensorID.LaserPower, OnOff.OFF);
            }
        }

        private void ShowMessage(Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>> firstResult, Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>> sencondResult)
        {
            // Shows min–max of position and sensor value for each axis of both points. The ?.
            // operator makes a null result print nothing between the separators, for example " X:
            // - ".
            var s = new string[] {
                    "First Point",
                    Environment.NewLine,
                    $" X:{firstResult?.Item1.Min(item => item.X)} - {firstResult?.Item1.Max(item => item.X)}",
                    $",  Val:{firstResult?.Item1.Min(item => item.SensorVal)} - {firstResult?.Item1.Max(item => item.SensorVal)}",
                    Environment.NewLine,
                    $" Y:{firstResult?.Item2.Min(item => item.Y)} - {firstResult?.Item2.Max(item => item.Y)}",
                    $",  Val:{firstResult?.Item2.Min(item => item.SensorVal)} - {firstResult?.Item2.Max(item => item.SensorVal)}",
                    Environment.NewLine,
                    Environment.NewLine,
                    "Second Point",
                    Environment.NewLine,
                    $" X:{sencondResult?.Item1.Min(item => item.X)} - {sencondResult?.Item1.Max(item => item.X)}",
                    $",  Val:{sencondResult?.Item1.Min(item => item.SensorVal)} - {sencondResult?.Item1.Max(item => item.SensorVal)}",
                    Environment.NewLine,
                    $" Y:{sencondResult?.Item2.Min(item => item.Y)} - {sencondResult?.Item2.Max(item => item.Y)}",
                    $",  Val:{sencondResult?.Item2.Min(item => item.SensorVal)} - {sencondResult?.Item2.Max(item => item.SensorVal)}"
                };

            var message = string.Concat(s);

            var caption = "Sensor Search Ragnge";
            // The main window is passed as owner so the box stays in front of the application
            // window.
            System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Steps moveAct(offset) then samples X, Y, Z and the sensor value, up to loopCount times.
        /// It stops after the first sample where CheckValue is true, keeping that sample as the
        /// last entry. Any exception ends the loop silently and returns the samples gathered so
        /// far.
        /// </summary>
        private List<SensorRangeCheckResult> TestTipSearchRange(int loopCount, int offset, Action<int> moveAct)
        {
            List<SensorRangeCheckResult> result = new List<SensorRangeCheckResult>();

            try
            {
                for (int i = 0; i < loopCount; i++)
                {
                    moveAct(offset);

                    SensorRangeCheckResult item = new SensorRangeCheckResult()
                    {
                        X = this.HandlingDeviceManager.DispenserX.GetMove(),
                        Y = this.HandlingDeviceManager.DispenserY.GetMove(),
                        Z = this.HandlingDeviceManager.DispenserZ.GetMove(),
                        SensorVal = this.HandlingDeviceManager.LaserSensor.GetValue(),
                    };
                    result.Add(item);

                    if (this.HandlingDeviceManager.LaserSensor.CheckValue() == true)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        private void SaveSensorRangeCheckResult(List<SensorRangeCheckResult> list, string path)
        {
            // Creates the timestamped folder on first use, so the first CSV of a run can be
            // written.
            var outputDirectory = Path.GetDirectoryName(path);
            if (System.IO.Directory.Exists(outputDirectory) == false)
            {
                System.IO.Directory.CreateDirectory(outputDirectory);
            }

            // CreateNew throws if the file already exists. That exception propagates to
            // StartRangeCheck's catch and stops the check there.
            using (var fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
            using (var sw = new System.IO.StreamWriter(fs))
            {
                // Header row: X and Y are dispenser pulse positions and Z the dispenser Z reading,
                // followed by the sensor value. Each item then becomes one comma-separated row.
                sw.WriteLine("X [pulse], Y[pulse], Z, SensorVal");
                foreach (var item in list)
                {
                    sw.WriteLine($"{item.X}, {item.Y}, {item.Z}, {item.SensorVal}");
                }
            }
        }

        /// <summary>
        /// One sample of dispenser position and laser reading, used both for CSV rows and for the
        /// min–max summary.
        /// </summary>
        internal class SensorRangeCheckResult
        {
            private int x;
            public int X
            {
                get { return this.x; }
                set { this.x = value; }
            }
            private int y;
            public int Y
            {
                get { return this.y; }
                set { this.y = value; }
            }
            private int z;
            public int Z
            {
                get { return this.z; }
                set { this.z = value; }
            }
            private double sensorVal;
            public double SensorVal
            {
                get { return this.sensorVal; }
                set { this.sensorVal = value; }
            }

            public override string ToString()
            {
                // Formats the sensor value with five decimals, for example (100, 200, 300) =
                // 1.23450.
                return $"({this.X}, {this.Y}, {this.Z}) = {this.SensorVal.ToString("0.00000")}";
            }
        }
        #endregion

        #endregion
    }
}
