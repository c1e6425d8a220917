/*
 * Acquires frames from a CameraAccessor, either one at a time with OneFrame on a BackgroundWorker
 * or continuously through a LiveWorker, and hands each frame to the UI dispatcher. There it is
 * drawn as contrast-stretched grayscale, as a background-subtracted pseudo-color map with shading
 * and beam-center figures, or as a pinhole analysis overlay. Each frame is kept in
 * currentYcvImage, which contrast setters, pointer readouts, saving and magnification correction
 * read later. IsLiveStop, isContinuos and IsOccupiedFromAdjustmentWindow together decide whether
 * new acquisitions may start, and changes to them are pushed out through ChangeState. The view
 * supplies several callback delegates, which are invoked without null checks.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.Model.R104;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

// ReSharper disable InconsistentNaming
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel 
{
    /// <summary>
    /// CameraTool
    /// </summary>
    public class CameraToolViewModel : ViewModelBase
    {
        #region Property
        public int CameraNumber { get; set; }
        public string Serial { get; set; }
        public EquipmentProvider EquipmentProvider { get; set; }
        /// <summary>
        /// Dispatcher that frame updates are marshalled onto; saves instead go through
        /// Application.Current.Dispatcher in RunAction.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Set while the adjustment window borrows the camera for its own snaps; it makes IsIdle
        /// false and stops the contrast setters from re-rendering the stored frame.
        /// </summary>
        private bool isOccupiedFromAdjustmentWindow;
        /// <summary>
        /// True only when no acquisition is running and the adjustment window holds no claim; it
        /// has no field of its own, so every setter feeding it raises its change and ChangeState
        /// explicitly.
        /// </summary>
        public bool IsIdle
        {
            get { return (IsLiveStop && !IsOccupiedFromAdjustmentWindow); }
        }
        public bool IsOccupiedFromAdjustmentWindow
        {
            get => this.isOccupiedFromAdjustmentWindow;
            set
            {
                this.isOccupiedFromAdjustmentWindow = value;
                this.RaisePropertyChanged(nameof(this.IsOccupiedFromAdjustmentWindow));
                this.RaisePropertyChanged(nameof(this.IsIdle));
                // The event is raised after the property notifications and carries IsIdle as
                // recomputed at this point.
                this.ChangeState?.Invoke(this, new CameraToolEventArgs(this.IsIdle));
            }
        }
        /// <summary>
        /// Separates continuous live acquisition from a single snap; it raises no notification
        /// itself, so it has to be set before IsLiveStop, whose setter re-announces IsLiveRun.
        /// </summary>
        private bool isContinuos;
        /// <summary>
        /// Starts true: no acquisition is running when the tool opens.
        /// </summary>
        private bool isLiveStop = true;
        public bool IsLiveStop
        {
            get => this.isLiveStop;
            set
            {
                this.isLiveStop = value;
                this.RaisePropertyChanged(nameof(this.IsLiveStop));
                this.RaisePropertyChanged(nameof(this.IsLiveRun));
                this.RaisePropertyChanged(nameof(this.IsIdle));
                this.ChangeState?.Invoke(this, new CameraToolEventArgs(this.IsIdle));
            }
        }
        /// <summary>
        /// True only during live acquisition: a snap also clears IsLiveStop but leaves isContinuos
        /// false, so IsLiveRun stays false for a snap.
        /// </summary>
        public bool IsLiveRun
        {
            get { return !this.IsLiveStop && this.isContinuos; }
        }
        private bool isUnlock = true;
        public bool IsUnlock
        {
            get => this.isUnlock;
            set
            {
                this.isUnlock = value;
                this.RaisePropertyChanged(nameof(this.IsUnlock));
            }
        }

        /// <summary>
        /// Replaced by ResumeCamera when the device is reopened; the LiveWorker keeps its own
        /// reference, which is switched at the same time.
        /// </summary>
        public CameraAccessor Camera { get; set; }
        public CameraParameter CameraParameter { get; set; }
        /// <summary>
        /// Derived once in the constructor from the camera parameter's image rotation; OneFrame
        /// applies it to each frame, and live start passes it on in LiveParameter.
        /// </summary>
        public RotateFlipType RotateFlipType { get; set; }
        /// <summary>
        /// Backing field, also read directly by SaveSnapPng_Main.
        /// </summary>
        private ImageSource imageSorce;
        public ImageSource ImageSource
        {
            get => this.imageSorce;
            set
            {
                this.imageSorce = value;
                this.RaisePropertyChanged(nameof(this.ImageSource));
            }
        }
        private double imageWidth;
        public double ImageWidth
        {
            get => this.imageWidth;
            set
            {
                this.imageWidth = value;
                this.RaisePropertyChanged(nameof(this.ImageWidth));
                // A new width can change the shorter side, so MinImageSize and the three XYZ
                // overlay sizes derived from it are re-announced as well.
                this.RaisePropertyChanged(nameof(this.MinImageSize));

                this.RaisePropertyChanged(nameof(this.SecondCircleOfXYZMode));
                this.RaisePropertyChanged(nameof(this.ThirdCircleOfXYZMode));
                this.RaisePropertyChanged(nameof(this.BorderSizeOfXYZMode));
            }
        }

        private double imageHeight;
        public double ImageHeight
        {
            get => this.imageHeight;
            set
            {
                this.imageHeight = value;
                this.RaisePropertyChanged(nameof(this.ImageHeight));
                this.RaisePropertyChanged(nameof(this.MinImageSize));

                this.RaisePropertyChanged(nameof(this.SecondCircleOfXYZMode));
                this.RaisePropertyChanged(nameof(this.ThirdCircleOfXYZMode));
                this.RaisePropertyChanged(nameof(this.BorderSizeOfXYZMode));
            }
        }
        /// <summary>
        /// Shorter side of the current image; with equal sides it returns ImageWidth.
        /// </summary>
        public double MinImageSize
        {
            get => this.ImageWidth > this.ImageHeight ? ImageHeight : ImageWidth;
        }
        /// <summary>
        /// A quarter of the shorter side, paired with a flag that is true once it reaches 200, that
        /// is once the shorter side is at least 800. For a 2048 by 1536 image: 1536 * 0.25 = 384,
        /// flag true.
        /// </summary>
        public Tuple<double, bool> SecondCircleOfXYZMode
        {
            get
            {
                var value = this.MinImageSize * 0.25;
                return new Tuple<double, bool>(value, value >= 200);
            }
        }
        /// <summary>
        /// Half the shorter side, flagged once it reaches 400, which again needs a shorter side of
        /// at least 800. For 2048 by 1536: 768 and true; for 640 by 480: 240 and false.
        /// </summary>
        public Tuple<double, bool> ThirdCircleOfXYZMode
        {
            get
            {
                var value = this.MinImageSize * 0.5;
                return new Tuple<double, bool>(value, value >= 400);
            }
        }
        /// <summary>
        /// 65 percent of the shorter side, for example 1536 * 0.65 = 998.4.
        /// </summary>
        public double BorderSizeOfXYZMode
        {
            get
            {
                return this.MinImageSize * 0.65;
            }
        }

        private decimal exposure = 50;
        /// <summary>
        /// Exposure scaled by 1000 and truncated to uint, so the default 50 becomes 50000. An
        /// explicit decimal-to-uint conversion throws OverflowException for values outside the uint
        /// range, such as negatives.
        /// </summary>
        private uint Exposure_us
        {
            get { return (uint)(this.exposure * 1000); }
        }
        public decimal Exposure
        {
            get => this.exposure;
            set
            {
                this.exposure = value;
                this.RaisePropertyChanged(nameof(this.Exposure));
            }
        }

        private bool isEnableGain;
        public bool IsEnableGain
        {
            get => this.isEnableGain;
            set
            {
                this.isEnableGain = value;
                this.RaisePropertyChanged(nameof(this.IsEnableGain));
            }
        }
        /// <summary>
        /// Passed to SetParameter on every OneFrame call and captured in LiveParameter when live
        /// starts.
        /// </summary>
        private int gain;
        public int Gain
        {
            get => this.gain;
            set
            {
                this.gain = value;
                this.RaisePropertyChanged(nameof(this.Gain));
            }
        }
        /// <summary>
        /// Binning factor handed to SetParameter and to LiveParameter; starts at 1.
        /// </summary>
        private int selectedBinning = 1;
        public int SelectedBinning
        {
            get => this.selectedBinning;
            set
            {
                this.selectedBinning = value;
                this.RaisePropertyChanged(nameof(this.Gain));
            }
        }
        private List<int> binningList;
        public List<int> BinningList
        {
            get => this.binningList;
            set
            {
                this.binningList = value;
                this.RaisePropertyChanged(nameof(this.BinningList));
            }
        }
        private CameraShowMode cameraShowMode;
        public CameraShowMode CameraShowMode
        {
            get => this.cameraShowMode;
            set
            {
                this.cameraShowMode = value;
                this.RaisePropertyChanged(nameof(this.CameraShowMode));
            }
        }
        /// <summary>
        /// Choices for CurrentTick; CalcMagCorrection passes the selected one to
        /// MagnificationCalculator.
        /// </summary>
        private List<int> tickList = new List<int> {10, 100};

        public List<int> TickList
        {
            get => this.tickList;
            set
            {
                this.tickList = value;
                this.RaisePropertyChanged(nameof(this.TickList));
            }
        }


        /// <summary>
        /// Starts at 10, the first entry of TickList.
        /// </summary>
        private int currentTick = 10;

        public int CurrentTick
        {
            get => this.currentTick;
            set
            {
                this.currentTick = value;
                this.RaisePropertyChanged(nameof(this.CurrentTick));
            }
        }
        private bool doResumeCamera;
        /// <summary>
        /// True while ResumeCamera reopens the device. CheckTimer_Tick returns early during that
        /// time, and IsEffectiveCamera reports the inverse for binding.
        /// </summary>
        public bool DoResumeCamera
        {
            get => this.doResumeCamera;
            set
            {
                this.doResumeCamera = value;
                this.RaisePropertyChanged(nameof(this.DoResumeCamera));
                this.RaisePropertyChanged(nameof(this.IsEffectiveCamera));
            }
        }
        public bool IsEffectiveCamera
        {
            get => !this.doResumeCamera;
        }
        /// <summary>
        /// Values below 0.25 become 0.25 and values above 10 become 10 before the notification; for
        /// example, 12.5 is stored as 10.
        /// </summary>
        private double scale = 0.25;

        public double Scale
        {
            get => this.scale;
            set
            {
                this.scale = value;
                if(this.scale < 0.25)
                {
                    this.scale = 0.25;
                }
                else if(this.scale > 10.0)
                {
                    this.scale = 10.00;
                }
                this.RaisePropertyChanged(nameof(this.Scale));
            }
        }


        /// <summary>
        /// Null while the pointer is off the image; UpdatePosAndImage fills both coordinates in
        /// source-pixel units, not view units.
        /// </summary>
        private int? mousePosX = null;
        public int? MousePosX
        {
            get => this.mousePosX;
            set
            {
                this.mousePosX = value;
                this.RaisePropertyChanged(nameof(this.MousePosX));
            }
        }

        private int? mousePosY = null;
        public int? MousePosY
        {
            get => this.mousePosY;
            set
            {
                this.mousePosY = value;
                this.RaisePropertyChanged(nameof(this.MousePosY));
            }
        }
        /// <summary>
        /// Raw pixel value under the pointer; null when the pointer is off the image.
        /// </summary>
        private int? brightnessValue = null;

        public int? BrightnessValue
        {
            get => this.brightnessValue;
            set
            {
                this.brightnessValue = value;
                this.RaisePropertyChanged(nameof(this.BrightnessValue));
            }
        }

        private double? fpsValue = 5.55555;
        public double? FPSValue
        {
            get => this.fpsValue;
            set
            {
                this.fpsValue = value;
                this.RaisePropertyChanged(nameof(this.FPSValue));
            }
        }

        /// <summary>
        /// When true, each new histogram resets both the slider range and the selected window to
        /// the histogram's min and max.
        /// </summary>
        private bool isAutoContrast = true;
        public bool IsAutoContrast
        {
            get => this.isAutoContrast;
            set
            {
                this.isAutoContrast = value;
                this.RaisePropertyChanged(nameof(this.IsAutoContrast));
            }
        }

        /// <summary>
        /// Lower end of the display window. If it rises above the maximum, MaxContrastValue is
        /// pushed up to it; that setter then finds max equal to min, so the two setters do not
        /// bounce. MinContrast is lowered if the slider range no longer contains the value. The
        /// stored frame is re-rendered only while nothing is acquiring and the adjustment window
        /// holds no claim.
        /// </summary>
        private int minContrastValue = 0;
        public int MinContrastValue
        {
            get => this.minContrastValue;
            set
            {
                this.minContrastValue = value;
                if(this.minContrastValue > this.maxContrastValue)
                {
                    this.MaxContrastValue = this.minContrastValue;
                }
                if(this.MinContrastValue < this.MinContrast)
                {
                    this.MinContrast = this.MinContrastValue;
                }
                if(this.IsLiveStop && this.currentYcvImage != null && !this.IsOccupiedFromAdjustmentWindow)
                {
                    this.UpdateImageBase(this.currentYcvImage);
                    this.UpdateHistgramLine(this.minContrastValue, this.MaxContrastValue);
                }
                this.RaisePropertyChanged(nameof(this.MinContrastValue));
            }
        }

        /// <summary>
        /// Upper end of the display window, mirroring MinContrastValue: it pulls the minimum down,
        /// widens MaxContrast when needed and re-renders only while idle. Its default of 5000
        /// matches MaxContrast's default.
        /// </summary>
        private int maxContrastValue = 5000;
        public int MaxContrastValue
        {
            get => this.maxContrastValue;
            set
            {
                this.maxContrastValue = value;
                if (this.maxContrastValue < this.minContrastValue)
                {
                    this.MinContrastValue = this.maxContrastValue;
                }
                if (this.MaxContrastValue > this.MaxContrast)
                {
                    this.MaxContrast = this.MaxContrastValue;
                }
                if (this.IsLiveStop && this.currentYcvImage != null && !this.IsOccupiedFromAdjustmentWindow)
                {
                    this.UpdateImageBase(this.currentYcvImage);
                    this.UpdateHistgramLine(this.minContrastValue, this.MaxContrastValue);
                }
                this.RaisePropertyChanged(nameof(this.MaxContrastValue));
            }
        }

        /// <summary>
        /// Slider range limits. Manual contrast only ever widens them, while auto contrast resets
        /// them to the histogram extremes.
        /// </summary>
        private int minContrast = 0;
        public int MinContrast
        {
            get => this.minContrast;
            set
            {
                this.minContrast = value;
                this.RaisePropertyChanged(nameof(this.MinContrast));
            }
        }

        private int maxContrast = 5000;
        public int MaxContrast
        {
            get => this.maxContrast;
            set
            {
                this.maxContrast = value;
                this.RaisePropertyChanged(nameof(this.MaxContrast));
            }
        }

        /// <summary>
        /// Dark level subtracted from each pixel before the pseudo-color map is built. It is taken
        /// from the camera's DarkCharge_ADU when a camera is given and is later changed through
        /// ChangeBackgroundNoiseCommand.
        /// </summary>
        private int backgroudNoise = 100;
        public int BackgroudNoise
        {
            get => this.backgroudNoise;
            set
            {
                this.backgroudNoise = value;
                this.RaisePropertyChanged(nameof(this.BackgroudNoise));
            }
        }

        /// <summary>
        /// Value typed by the user; it takes effect only when ChangeBackgroundNoiseCommand runs
        /// with "Manual".
        /// </summary>
        private int editBackgroudNoise = 100;
        public int EditBackgroudNoise
        {
            get => this.editBackgroudNoise;
            set
            {
                this.editBackgroudNoise = value;
                this.RaisePropertyChanged(nameof(this.EditBackgroudNoise));
            }
        }

        /// <summary>
        /// Percentage threshold; SetImageInfo divides it by 100 before passing it to
        /// CalcShadingCenter_FromLaser, so the default 95 becomes 0.95.
        /// </summary>
        private decimal shadingThreholdSetting = 95;
        public decimal ShadingThreholdSetting
        {
            get => this.shadingThreholdSetting;
            set
            {
                this.shadingThreholdSetting = value;
                this.RaisePropertyChanged(nameof(this.ShadingThreholdSetting));
            }
        }

        /// <summary>
        /// When true, live acquisition always takes the frame-by-frame loop so each frame can be
        /// saved, and the loop stops itself after SaveMaxCount files.
        /// </summary>
        private bool isSaveLive = false;
        public bool IsSaveLive
        {
            get => this.isSaveLive;
            set
            {
                this.isSaveLive = value;
                this.RaisePropertyChanged(nameof(this.IsSaveLive));
            }
        }

        private int saveMaxCount = 10;
        public int SaveMaxCount
        {
            get => this.saveMaxCount;
            set
            {
                this.saveMaxCount = value;
                this.RaisePropertyChanged(nameof(this.SaveMaxCount));
            }
        }

        /// <summary>
        /// Tiff is tested as the underlying value 0 throughout. Png encodes the displayed image,
        /// and any other mode renders the view control.
        /// </summary>
        private SaveMode saveMode = SaveMode.tiff;
        public SaveMode SaveMode
        {
            get => this.saveMode;
            set
            {
                this.saveMode = value;
                this.RaisePropertyChanged(nameof(this.SaveMode));
            }
        }

        /// <summary>
        /// Computed at construction; the constructor creates this folder if it is missing, but a
        /// folder chosen later is not created by the setter.
        /// </summary>
        private string saveFolderPath = FolderUtil.GetUserTool();

        public string SaveFolderPath
        {
            get => this.saveFolderPath;
            set
            {
                this.saveFolderPath = value;
                this.RaisePropertyChanged(nameof(this.SaveFolderPath));
            }
        }

        /// <summary>
        /// Compression used by SaveSnapTiff_Main; it starts as None and changes only through the
        /// property.
        /// </summary>
        private TiffCompressOption tiffCompressOption = TiffCompressOption.None;

        public TiffCompressOption TiffCompressOption
        {
            get => this.tiffCompressOption;
            set
            {
                this.tiffCompressOption = value;
                this.RaisePropertyChanged(nameof(this.TiffCompressOption));
            }
        }

        /// <summary>
        /// Shading figure in percent, written by SetImageInfo; IsOKShading depends on it, so its
        /// change is re-announced.
        /// </summary>
        private double shadingCSU = 0.0f;

        public double ShadingCSU
        {
            get => this.shadingCSU;
            set
            {
                this.shadingCSU = value;
                this.RaisePropertyChanged(nameof(this.ShadingCSU));
                this.RaisePropertyChanged(nameof(this.IsOKShading));

            }
        }

        private double shadingSC = 0.0f;

        public double ShadingSC
        {
            get => this.shadingSC;
            set
            {
                this.shadingSC = value;
                this.RaisePropertyChanged(nameof(this.ShadingSC));
            }
        }

        private double shadingMin = 0.0f;

        public double ShadingMin
        {
            get => this.shadingMin;
            set
            {
                this.shadingMin = value;
                this.RaisePropertyChanged(nameof(this.ShadingMin));
            }
        }

        /// <summary>
        /// Filled by SetImageInfo from the reporter's output arrays; no other code here writes
        /// these averages.
        /// </summary>
        private double aveIntensity_CSU = 0.0f;

        public double AveIntensity_CSU
        {
            get => this.aveIntensity_CSU;
            set
            {
                this.aveIntensity_CSU = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_CSU));
            }
        }

        private double aveIntensity_SC = 0.0f;

        public double AveIntensity_SC
        {
            get => this.aveIntensity_SC;
            set
            {
                this.aveIntensity_SC = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_SC));
            }
        }

        private double aveIntensity_TopLeft = 0.0f;

        public double AveIntensity_TopLeft
        {
            get => this.aveIntensity_TopLeft;
            set
            {
                this.aveIntensity_TopLeft = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_TopLeft));
            }
        }

        private double aveIntensity_BottomLeft = 0.0f;

        public double AveIntensity_BottomLeft
        {
            get => this.aveIntensity_BottomLeft;
            set
            {
                this.aveIntensity_BottomLeft = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_BottomLeft));
            }
        }

        private double aveIntensity_TopRight = 0.0f;

        public double AveIntensity_TopRight
        {
            get => this.aveIntensity_TopRight;
            set
            {
                this.aveIntensity_TopRight = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_TopRight));
            }
        }

        private double aveIntensity_BottomRight = 0.0f;

        public double AveIntensity_BottomRight
        {
            get => this.aveIntensity_BottomRight;
            set
            {
                this.aveIntensity_BottomRight = value;
                this.RaisePropertyChanged(nameof(this.AveIntensity_BottomRight));
            }
        }

        /// <summary>
        /// Beam-center offset as a percentage of half the image diagonal, set by SetImageInfo;
        /// IsOKBeamCenter depends on it.
        /// </summary>
        private double centerCSU = 0.0f;
        public double CenterCSU
        {
            get => this.centerCSU;
            set
            {
                this.centerCSU = value;
                this.RaisePropertyChanged(nameof(this.CenterCSU));
                this.RaisePropertyChanged(nameof(this.IsOKBeamCenter));
            }
        }

        private double centerX = 0.0f;
        public double CenterX
        {
            get => this.centerX;
            set
            {
                this.centerX = value;
                this.RaisePropertyChanged(nameof(this.CenterX));
            }
        }

        private double centerY = 0.0f;
        public double CenterY
        {
            get => this.centerY;
            set
            {
                this.centerY = value;
                this.RaisePropertyChanged(nameof(this.CenterY));
            }
        }

        /// <summary>
        /// Beam-center offset in pixels from the image's geometric center at (Width - 1) / 2 and
        /// (Height - 1) / 2.
        /// </summary>
        private double centerDifX = 0.0f;
        public double CenterDifX
        {
            get => this.centerDifX;
            set
            {
                this.centerDifX = value;
                this.RaisePropertyChanged(nameof(this.CenterDifX));
            }
        }
        private double centerDifY = 0.0f;
        public double CenterDifY
        {
            get => this.centerDifY;
            set
            {
                this.centerDifY = value;
                this.RaisePropertyChanged(nameof(this.CenterDifY));
            }
        }

        /// <summary>
        /// Assigning a non-empty list selects its first entry. The setter reads Count, so it
        /// expects a non-null list.
        /// </summary>
        private ObservableCollection<LaserSpecificationViewModel> laserSpecificationList;
        public ObservableCollection<LaserSpecificationViewModel> LaserSpecificationList
        {
            get => this.laserSpecificationList;
            set
            {
                this.laserSpecificationList = value;
                this.RaisePropertyChanged(nameof(this.LaserSpecificationList));
                if(this.laserSpecificationList.Count > 0)
                {
                    this.SelectedLaserSpecification = this.laserSpecificationList.First();
                }
            }
        }
        private LaserSpecificationViewModel selectedLaserSpecification;
        /// <summary>
        /// The selection supplies the tolerances, so both pass/fail flags and both visibility flags
        /// are re-announced.
        /// </summary>
        public LaserSpecificationViewModel SelectedLaserSpecification
        {
            get => this.selectedLaserSpecification;
            set
            {
                this.selectedLaserSpecification = value;
                this.RaisePropertyChanged(nameof(this.SelectedLaserSpecification));
                this.RaisePropertyChanged(nameof(this.ViewBeamCenterResult));
                this.RaisePropertyChanged(nameof(this.ViewShadingResult));
                this.RaisePropertyChanged(nameof(this.IsOKBeamCenter));
                this.RaisePropertyChanged(nameof(this.IsOKShading));
            }
        }
        /// <summary>
        /// False when the selected specification has no beam-center tolerance. Otherwise CenterCSU
        /// is rounded to two decimals, with midpoints away from zero, and must not exceed the
        /// tolerance: against 1.00, a value of 1.004 rounds to 1.00 and passes, and 1.006 rounds to
        /// 1.01 and fails.
        /// </summary>
        public bool IsOKBeamCenter
        {
            get
            {
                if (!this.ViewBeamCenterResult)
                {
                    return false;
                }

                var centerCSU = Math.Round(this.CenterCSU, 2, MidpointRounding.AwayFromZero);
                return centerCSU <= this.selectedLaserSpecification.ToleranceBeamCenter;
            }
        }

        /// <summary>
        /// Unlike the beam-center check, this one compares the unrounded value, and a larger value
        /// passes: ShadingCSU must be at least the tolerance.
        /// </summary>
        public bool IsOKShading
        {
            get
            {
                if (!this.ViewShadingResult)
                {
                    return false;
                }
                
                return this.ShadingCSU >= this.selectedLaserSpecification.ToleranceShading;
            }
        }
        /// <summary>
        /// Results are shown only when a specification is selected and it defines the matching
        /// tolerance.
        /// </summary>
        public bool ViewBeamCenterResult
        {
            get => this.selectedLaserSpecification != null ? this.selectedLaserSpecification.ToleranceBeamCenter.HasValue : false;
        }
        public bool ViewShadingResult
        {
            get => this.selectedLaserSpecification != null ? this.selectedLaserSpecification.ToleranceShading.HasValue : false;
        }

        private bool isShowRect;
        public bool IsShowRect
        {
            get => this.isShowRect;
            set
            {
                this.isShowRect = value;
                this.RaisePropertyChanged(nameof(this.IsShowRect));
            }
        }

        /// <summary>
        /// Overlay rectangles, rebuilt by UpdateRainbowImage for each rainbow frame; they stay
        /// empty unless IsShowRect is set.
        /// </summary>
        private ObservableCollection<ShadingRect> shadingRects = new ObservableCollection<ShadingRect>();
        public ObservableCollection<ShadingRect> ShadingRects
        {
            get => this.shadingRects;
            set
            {
                this.shadingRects = value;
                this.RaisePropertyChanged(nameof(this.ShadingRects));
            }
        }

        private int errorPinholeCount = 0;
        public int ErrorPinholeCount
        {
            get => this.errorPinholeCount;
            set
            {
                this.errorPinholeCount = value;
                this.RaisePropertyChanged(nameof(this.ErrorPinholeCount));
            }
        }

        private int passPinholeCount = 0;
        public int PassPinholeCount
        {
            get => this.passPinholeCount;
            set
            {
                this.passPinholeCount = value;
                this.RaisePropertyChanged(nameof(this.PassPinholeCount));
            }
        }

        private int totalPinholeCount = 0;
        public int TotalPinholeCount
        {
            get => this.totalPinholeCount;
            set
            {
                this.totalPinholeCount = value;
                this.RaisePropertyChanged(nameof(this.TotalPinholeCount));
            }
        }

        /// <summary>
        /// Per-pinhole results of the latest pinhole-mode frame. UpdateImageBase clears and refills
        /// this list in place, so the instance stays the same and no change notification for it is
        /// raised then.
        /// </summary>
        private List<PinholeInfomation> pinholeImfomations = new List<PinholeInfomation>();
        public List<PinholeInfomation> PinholeImformations
        {
            get => this.pinholeImfomations;
            set
            {
                this.pinholeImfomations = value;
                this.RaisePropertyChanged(nameof(this.PinholeImformations));
            }
        }

        /// <summary>
        /// True when the pass rate exceeds the threshold for the chosen standard; see
        /// UpdateImageBase.
        /// </summary>
        private bool isOKPinhole = false;
        public bool IsOKPinhole
        {
            get => this.isOKPinhole;
            set
            {
                this.isOKPinhole = value;
                this.RaisePropertyChanged(nameof(this.IsOKPinhole));
            }
        }

        private bool isShowDefect = false;
        public bool IsShowDefect
        {
            get => this.isShowDefect;
            set
            {
                this.isShowDefect = value;
                this.RaisePropertyChanged(nameof(this.IsShowDefect));
            }
        }

        private Visibility specialMenuPinholeVisibility = Visibility.Collapsed;
        public Visibility SpecialMenuPinholeVisibility
        {
            get => this.specialMenuPinholeVisibility;
            set
            {
                this.specialMenuPinholeVisibility = value;
                this.RaisePropertyChanged(nameof(this.SpecialMenuPinholeVisibility));
            }
        }

        /// <summary>
        /// Chooses both the pass-rate threshold and the CSV column set, and is handed to each new
        /// PinholeInfomation.
        /// </summary>
        private PinholeStandard pinholeStandard = PinholeStandard.Ver1;
        public PinholeStandard PinholeStandard
        {
            get => this.pinholeStandard;
            set
            {
                this.pinholeStandard = value;
                this.RaisePropertyChanged(nameof(this.PinholeStandard));
            }
        }

        //OMC:Objective Mag Correction
        private Rect oMCRect;
        /// <summary>
        /// Region used for magnification correction. Its setter raises no change notification, and
        /// CalcMagCorrection ignores the region until both of its sides are positive.
        /// </summary>
        public Rect OMCRect
        {
            get => this.oMCRect;
            set
            {
                this.oMCRect = value;
            }
        }
        private string magCorrectionRatio;
        public string MagCorrectionRatio
        {
            get => this.magCorrectionRatio;
            set
            {
                this.magCorrectionRatio = value;
                this.RaisePropertyChanged(nameof(this.MagCorrectionRatio));
            }
        }
        private bool isOKMagCorrection;
        public bool IsOKMagCorrection
        {
            get => this.isOKMagCorrection;
            set
            {
                this.isOKMagCorrection = value;
                this.RaisePropertyChanged(nameof(this.IsOKMagCorrection));
            }
        }
        /// <summary>
        /// Both workers are created in the constructor and never replaced.
        /// </summary>
        private BackgroundWorker backgroundWoerkerLive = null;
        private BackgroundWorker backgroundWoerkerSnap = null;
        /// <summary>
        /// True only when neither worker is busy. The setter ignores its value and only
        /// re-announces this property and IsIdle and raises ChangeState.
        /// </summary>
        public bool IsAllWorkerNoBusy
        {
            get
            {
                bool status = false;
                if(this.backgroundWoerkerSnap != null && this.backgroundWoerkerLive != null)
                {
                    status = (!this.backgroundWoerkerSnap.IsBusy);
                    status &= (!this.backgroundWoerkerLive.IsBusy);
                }
                return status;
            }
            set
            {
                this.RaisePropertyChanged(nameof(this.IsAllWorkerNoBusy));
                this.RaisePropertyChanged(nameof(this.IsIdle));
                this.ChangeState?.Invoke(this, new CameraToolEventArgs(this.IsIdle));
            }
        }
        /// <summary>Get View Change event.</summary>
        public event EventHandler<CameraToolEventArgs> ChangeState;

        /// <summary>
        /// View callbacks. UpdateColorGage gets the window and the level count. UpdateHistogram
        /// gets the window, then the slider range, then the histogram. UpdateHistgramLine gets the
        /// window. None is null-checked, so the view must assign them before the first frame
        /// arrives.
        /// </summary>
        public Action<int, int, int> UpdateColorGage;
        public Action<int, int, int, int, Histogram> UpdateHistogram;
        public Action<int, int> UpdateHistgramLine;
        /// <summary>
        /// Renders the view control for the window save mode; GetCurrentObjectLens supplies the
        /// lens for magnification correction. Neither is null-checked.
        /// </summary>
        public Func<RenderTargetBitmap> GetControlRenderTargetBitmap;
        public Func<ObjectiveLens> GetCurrentObjectLens;

        /// <summary>
        /// Latest frame from either acquisition path. It is written from worker threads and read on
        /// the UI thread by the contrast setters, pointer readouts, saves and analysis.
        /// </summary>
        private YCVImage currentYcvImage = null;
        public YCVImage CurrentYcvImage => this.currentYcvImage;

        #endregion
        #region Field
        /// <summary>
        /// Refers to the last rainbow frame's data array and is the input for the shading
        /// calculations in SetImageInfo.
        /// </summary>
        private ushort[] currentImageData = null;
        private string liveSaveDirectory;
        private int saveCount = 1;
        /// <summary>
        /// Milliseconds added to the exposure when sizing the camera-check timer interval and the
        /// LiveWorker timeout.
        /// </summary>
        private double checkImageTimerOffset = 500;
        private ImageProcessor imageProcessor = new ImageProcessor();
        /// <summary>
        /// Passed to the color gauge as its level count.
        /// </summary>
        private int hierarchicalCount = 255;
        private PseudoColorConvertor con = new PseudoColorConvertor();
        private ShadingRepoter reporter = new ShadingRepoter();
        /// <summary>
        /// Edge margin fraction handed to every ShadingRepoter call.
        /// </summary>
        private double margine = 0.05;
        /// <summary>
        /// Checks for a closed camera during free-running live acquisition; see CheckTimer_Tick.
        /// </summary>
        private DispatcherTimer checkTimer = new DispatcherTimer();
        private LiveWorker liveworker = new LiveWorker();

        private FrameRateCounter frameRateCounter = new FrameRateCounter();
        #endregion

        #region Constructor
        /// <summary>
        /// CameraTool
        /// </summary>
        public CameraToolViewModel(CameraAccessor camera, CameraParameter cameraParameter, bool issCMOS, List<int> binningList, Dispatcher dispatcher, EquipmentProvider eqProvider, AdjustmentParameter adjustmentParameter, TiffCompressOption tiffCompressOption, bool isYMGMode)
        {
            // Stores the collaborators, wires the live callbacks and both BackgroundWorkers,
            // ensures the save folder exists and loads the default laser specifications.
            this.Dispatcher = dispatcher;
            // The same accessor goes to Camera and to the LiveWorker, so both acquisition paths
            // drive one device.
            this.liveworker.Camera = this.Camera = camera;
            this.CameraParameter = cameraParameter;
            // Gain is editable only when the camera is not sCMOS.
            this.IsEnableGain = !issCMOS;
            this.BinningList = binningList;
            this.EquipmentProvider = eqProvider;

            this.RotateFlipType = cameraParameter.ImageRotation.ToRotateFlipType();

            // Raised by the LiveWorker for each frame. The image is stored first, and the
            // histogram is built on the calling thread except in rainbow mode, where it has to
            // wait for the background subtraction in UpdateRainbowImage. Dispatcher.Invoke then
            // waits until the UI has drawn the frame.
            this.liveworker.ImageUpdated = (img) =>
            {
                this.currentYcvImage = img;
                this.Dispatcher.Invoke(new Action<YCVImage,Histogram>(this.UpdateImage), img, this.CameraShowMode==CameraShowMode.Rainbow?null : ImageHistogramMaker.CreateHistogram(this.currentYcvImage.data));
            };

            // Gives the LiveWorker read access to the stop flag that LiveStoptCommand sets.
            this.liveworker.IsLiveStopDlg = ()=>this.IsLiveStop;

            backgroundWoerkerLive = new BackgroundWorker();
            backgroundWoerkerLive.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork_Live);
            backgroundWoerkerLive.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWoerker_RunWorkerCompleted_Live);

            backgroundWoerkerSnap = new BackgroundWorker();
            backgroundWoerkerSnap.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork_Snap);
            backgroundWoerkerSnap.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWoerker_RunWorkerCompleted_Snap);
            if (!Directory.Exists(this.SaveFolderPath))
            {
                Directory.CreateDirectory(this.SaveFolderPath);
            }

            // Without a camera the background noise keeps its default of 100.
            if(camera != null)
            {
                this.BackgroudNoise = camera.DarkCharge_ADU;
            }

            // Assigning through the property also selects the first specification.
            this.LaserSpecificationList = LaserSpecificationViewModel.GenDefault(adjustmentParameter.LaserSpecificationList, isYMGMode);

            // The tick handler is wired here, but the timer starts only in the free-running branch
            // of the live worker.
            this.checkTimer.Tick += CheckTimer_Tick;
        }

        private void BackgroundWorker_DoWork_Live(object sender, DoWorkEventArgs e)
        {
            // Free-running acquisition is used only when the argument is a LiveParameter that the
            // LiveWorker accepts and live saving is off. Otherwise frames are taken one at a time
            // in a loop so that each one can be saved.
            var isAreaScan = false;
            if(e.Argument is LiveParameter) isAreaScan = liveworker.CanDoFreeRunning(e.Argument as LiveParameter);
            if(IsSaveLive || !isAreaScan)
            {
                // Each frame-by-frame run gets its own timestamped subfolder, and numbering
                // restarts at 1.
                this.liveSaveDirectory = Path.Combine(SaveFolderPath, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                Directory.CreateDirectory(this.liveSaveDirectory);
                this.saveCount = 1;
                while (!this.IsLiveStop)
                {
                    this.OneFrame();
                    if (this.IsSaveLive)
                    {
                        // With SaveMaxCount 10, frames 1 to 10 are saved as T00001 to T00010.
                        // After the tenth, saveCount becomes 11, which meets SaveMaxCount + 1 and
                        // ends the loop, so exactly SaveMaxCount files are written.
                        if (this.saveCount <= this.SaveMaxCount + 1)
                        {
                            this.SaveSnap();
                        }
                        this.saveCount++;
                        if (this.saveCount >= this.SaveMaxCount + 1)
                        {
                            // The field is set directly, without notifications or ChangeState; the
                            // completion handler then sets the property, which announces the stop.
                            this.isLiveStop = true;
                        }
                    }
                }
            }
            else
            {
                // Exposure is used here as milliseconds. With the default 50, the check timer
                // fires every 50 / 2 + 500 = 525 ms and the LiveWorker timeout is 50 + 500 = 550
                // ms.
                var timeoutMiliseconds = ((double)exposure / 2.0f) + checkImageTimerOffset;
                checkTimer.Interval = TimeSpan.FromMilliseconds(timeoutMiliseconds);
                checkTimer.Start();
                liveworker.LiveImageCheckTimeout = (int)((double)exposure + checkImageTimerOffset);
                // The live worker stays busy until this call returns.
                liveworker.DoLiveAcquisition(this, e);
            }
        }

        private void CheckTimer_Tick(object sender, EventArgs e)
        {
            // Prevents starting a second resume while one is already in progress.
            if (this.DoResumeCamera)
            {
                return;
            }

            if(this.Camera.IProperty.IsClosed)
            {
                // ResumeCamera waits with Thread.Sleep for the workers, so it runs on the thread
                // pool instead of the dispatcher thread that raises this tick.
                Task.Run(() =>
                {
                    this.ResumeCamera();
                });
            }
        }
        private void ResumeCamera()
        {
            // Setting the flag first makes further ticks return early and lets bindings see
            // IsEffectiveCamera turn false.
            this.DoResumeCamera = true;
            try
            {
                this.LiveStoptCommand.Execute(null);
                // The workers must finish before the cameras are closed; this polls every 200 ms
                // with no upper limit.
                while (!this.IsAllWorkerNoBusy)
                {
                    System.Threading.Thread.Sleep(200);
                }
                // Every camera is closed and the device interface aborted before a fresh accessor
                // is fetched, with 20 passed as the retry argument.
                CameraAssignManager.Current.CloseAllCamera();
                CameraAssignManager.Current.AbortDeviceInterface(false);
                this.Camera = CameraAssignManager.Current.GetCameraWithRetry(this.CameraParameter, 20);
                // The LiveWorker holds its own reference and has to be switched to the new camera
                // before live is restarted.
                this.liveworker.Camera = this.Camera;
                this.LiveStartCommand.Execute(null);
            }
            finally
            {
                // Cleared even when reacquisition throws, so the timer check can run again.
                this.DoResumeCamera = false;
            }
        }
        private void BackgroundWorker_DoWork_Snap(object sender, DoWorkEventArgs e)
        {
                // A snap is a single OneFrame call on the snap worker thread.
                this.OneFrame();
        }

        private void BackgroundWoerker_RunWorkerCompleted_Live(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both completion handlers end in the same stopped state. isContinuos is cleared first
            // so the IsLiveRun notification raised by IsLiveStop already sees false, and the CSV
            // command, enabled only while stopped, re-evaluates.
            this.isContinuos = false;
            this.IsLiveStop = true;
            this.writeCSVPinholeInfoCommand.RaiseCanExecuteChanged();
        }

        private void BackgroundWoerker_RunWorkerCompleted_Snap(object sender, RunWorkerCompletedEventArgs e)
        {
            this.isContinuos = false;
            this.IsLiveStop = true;
            this.writeCSVPinholeInfoCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region SaveSnapFunction
        /// <summary>
        /// Starts a batch of adjustment-window saves. The window takes the camera only if nothing
        /// is acquiring, and a new timestamped folder receives the files. Callers follow this with
        /// SaveSnapFromAdjustmentWindow calls and end with PostProcessSaveSnapFromAdjustmentWindow.
        /// </summary>
        public void PreProcessSaveSnapFromAdjustmentWindow()
        {
            this.saveCount = 0;
            this.IsOccupiedFromAdjustmentWindow = this.IsLiveStop; 
            this.liveSaveDirectory = Path.Combine(this.SaveFolderPath, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            Directory.CreateDirectory(this.liveSaveDirectory);
        }
        /// <summary>
        /// Returns false without touching the camera unless the preceding preprocess claimed it.
        /// Otherwise it takes one frame on the calling thread and saves it under a name built from
        /// t and moji.
        /// </summary>
        public bool SaveSnapFromAdjustmentWindow(int t, string moji)
        {
            if (!this.IsOccupiedFromAdjustmentWindow) return false;
            this.OneFrame();
            this.SaveSnapFromEngineeringTool(t, moji);
            return true;
        }
        public void PostProcessSaveSnapFromAdjustmentWindow()
        {
            // Releases the claim, so IsIdle and contrast re-rendering behave normally again.
            this.IsOccupiedFromAdjustmentWindow = false;
        }
        /// <summary>
        /// Single snap for the adjustment window: it claims the camera only while stopped, takes
        /// one frame synchronously and releases the claim. It returns false if live acquisition was
        /// running.
        /// </summary>
        public bool SnapFromAdjustmentWindow()
        {
            this.IsOccupiedFromAdjustmentWindow = this.IsLiveStop;
            if (!this.IsOccupiedFromAdjustmentWindow) return false;
            this.OneFrame();
            this.IsOccupiedFromAdjustmentWindow = false;
            return true;
        }
        /// <summary>
        /// Used by the live-save loop. The name comes from saveCount, so the third frame in tiff
        /// mode is T00003.tif; every non-tiff mode gets the .png extension.
        /// </summary>
        private void SaveSnap()
        {
            string saveFileName = Path.Combine(this.liveSaveDirectory, "T" + this.saveCount.ToString("D5"));
            if((int)this.SaveMode == 0)
            {
                saveFileName += ".tif"; ;
            }
            else
            {
                saveFileName += ".png"; ;
            }
            this.SaveSnapBase(saveFileName);
        }
        /// <summary>
        /// Same naming, but built from t, with moji appended before the extension when it is
        /// non-empty: t = 12 and moji "_A" give T00012_A.tif in tiff mode.
        /// </summary>
        private void SaveSnapFromEngineeringTool(int t, string moji)
        {
            string saveFileName = Path.Combine(this.liveSaveDirectory, "T" + t.ToString("D5"));
            if(moji is null || moji =="")
            {
                saveFileName += "";
            }
            else
            {
                saveFileName += moji;
            }
            if((int)this.SaveMode == 0)
            {
                saveFileName += ".tif"; ;
            }
            else
            {
                saveFileName += ".png"; ;
            }
            this.SaveSnapBase(saveFileName);
        }
        #endregion

        #region Image
        /// <summary>
        /// Synchronous single acquisition used by snaps, the live-save loop and the adjustment
        /// window. No wait has a timeout, so the call blocks until the camera signals idle, end of
        /// exposure and an image in its buffer. Parameters are set for each frame, so a changed
        /// exposure, gain or binning applies to the next frame.
        /// </summary>
        private void OneFrame()
        {
            Camera.IProperty.CaptureIdleEvent.WaitOne();

            Camera.IFunction.SetParameter((uint)(exposure * 1000), Gain, SelectedBinning, default(ECameraAcquireMode), null, null);
            Camera.IFunction.CaptureStart(1);
            Camera.IProperty.ExposureFinishEvent.WaitOne();

            // Waits until any of the image buffer's sync events is signalled before the image is
            // fetched.
            WaitHandle.WaitAny(Camera.IProperty.ImageBuffer.SyncEvents.AutoEventArray);

            YCVImage image = Camera.IProperty.ImageBuffer.GetImage();
            // Rotation is applied before the frame is stored, so every later consumer sees the
            // same orientation.
            image.RotateFlip(RotateFlipType);
            this.currentYcvImage = image;
            // No histogram is built in rainbow mode; UpdateImage builds it later, after the
            // background subtraction. Dispatcher.Invoke waits for the draw, and on the dispatcher
            // thread itself it runs the update inline.
            Histogram histogram = (this.CameraShowMode == CameraShowMode.Rainbow) ? null : ImageHistogramMaker.CreateHistogram(this.currentYcvImage.data);
            Dispatcher.Invoke(new Action<YCVImage, Histogram>(this.UpdateImage), this.currentYcvImage, histogram);
        }
        #endregion

        #region UpdateData

        /// <summary>
        /// Maps a view point to a source pixel by scaling the floored position: in a 512-wide view
        /// of a 2048-wide image, X = 100.7 becomes 2048 * 100 / 512 = 400. Inside the image the
        /// readout shows that pixel's raw value; otherwise, or with no image, all three readouts
        /// become null.
        /// </summary>
        public void UpdatePosAndImage(System.Windows.Point p, double viewWidth, double viewHeight)
        {
            if(this.currentYcvImage != null)
            {
                int srcWidth = this.currentYcvImage.Width;
                int srcHeight = this.currentYcvImage.Height;
                this.MousePosX = Convert.ToInt32(srcWidth * Math.Floor(p.X) / viewWidth);
                this.MousePosY = Convert.ToInt32(srcHeight * Math.Floor(p.Y) / viewHeight);
                if (this.MousePosX >= 0 && this.MousePosX < srcWidth && this.MousePosY >= 0 && this.MousePosY < srcHeight)
                {
                    // The data is row-major with one value per pixel, so pixel (x, y) is at x + y
                    // * width.
                    int pos = this.MousePosX.Value + this.MousePosY.Value * srcWidth;
                    this.BrightnessValue = (int)(this.currentYcvImage.data[pos]);
                }
                else
                {
                    this.UpdateOutRangePos();
                }
            }
            else
            {
                this.UpdateOutRangePos();
            }
        }
        public void UpdateOutRangePos()
        {
            this.MousePosX = null;
            this.MousePosY = null;
            this.BrightnessValue = null;
        }
        /// <summary>
        /// カメラ画像を生成し、画面に表示します（ヒストグラムも更新します）
        /// </summary>
        /// <param name="img">カメラから取得した画像データ</param>
        private void UpdateImage(YCVImage img, Histogram histogram)
        {
            // With a precomputed histogram, the contrast update happens now and the render gets a
            // no-op. Without one (rainbow mode), the histogram is computed inside the render,
            // after UpdateRainbowImage has subtracted the background from currentYcvImage, which
            // is the same frame.
            Action updateHistogram;
            if (histogram != null)
            {
                this.UpdateHistgram(histogram);
                updateHistogram = () =>
                {
                };
            }
            else
            {
                updateHistogram = () =>
                {
                    histogram = ImageHistogramMaker.CreateHistogram(this.currentYcvImage.data);
                    this.UpdateHistgram(histogram);
                };
            }
            this.UpdateImageBase(img, updateHistogram);
        }

        /// <summary>
        /// Auto contrast resets both range and window to the histogram extremes. Manual contrast
        /// only widens the range and keeps the user's window: range 100-5000 with a histogram of
        /// 80-4000 becomes 80-5000. Returns false only for a null histogram.
        /// </summary>
        private bool UpdateHistgram(Histogram histogram)
        {
            if (histogram == null) return false;
            if (this.IsAutoContrast)
            {
                this.MinContrast = histogram.Min;
                this.MaxContrast = histogram.Max;
                this.MinContrastValue = this.MinContrast;
                this.MaxContrastValue = this.MaxContrast;
            }
            else
            {
                this.MinContrast = histogram.Min < this.minContrast ? histogram.Min : this.minContrast;
                this.MaxContrast = histogram.Max > this.maxContrast ? histogram.Max : this.maxContrast;
            }

            // The window is passed first, then the slider range, matching the delegate's parameter
            // order.
            this.UpdateHistogram(this.minContrastValue, this.MaxContrastValue, this.minContrast, this.maxContrast, histogram);
            return true;
        }
        private void UpdateImageBase(YCVImage img)
        {
            // Renders without a deferred histogram step; used when only the contrast window
            // changed.
            this.UpdateImageBase(img, () => { });
        }
        private unsafe void UpdateImageBase(YCVImage img, Action updateHistogram)
        {
            var w = img.Width;
            var h = img.Height;
            // Setting the size re-announces the XYZ overlay sizes.
            this.ImageWidth = w;
            this.ImageHeight = h;
            // Grayscale modes map the MinContrastValue to MaxContrastValue window onto gray
            // levels. Modes not handled by any branch leave ImageSource unchanged.
            if (this.CameraShowMode == CameraShowMode.None || this.cameraShowMode == CameraShowMode.XYZ 
                || this.CameraShowMode == CameraShowMode.ObjectiveMagnificationCorrection)
            {
                this.ImageSource = YCVImageWrapper.ToGrayScaledBitmap(img, this.MinContrastValue, this.MaxContrastValue);
            }
            else if (this.CameraShowMode == CameraShowMode.Rainbow)
            {
                this.UpdateRainbowImage(img, updateHistogram, w, h);
            }
            else if (this.CameraShowMode == CameraShowMode.Pinhole)
            {
                // Pinhole analysis: Otsu thresholding splits the frame into regions, and for each
                // region the processor supplies extents, centroid and maximum intensity. The same
                // index i addresses all of these arrays.
                this.PinholeImformations.Clear();
                var input_images = new ImageStack<YCVImage>();
                input_images.Add(1, img);
                var current_input_image = imageProcessor.ConvertYCVImageToIImageData(input_images);
                var current_input_after_threshold_image = imageProcessor.ThresholdOtsu(current_input_image);
                var current_input_result_image = imageProcessor.DivideEachRegion(current_input_after_threshold_image);
                imageProcessor.GetMinMaxXYZ(current_input_result_image, out var minPoints, out var maxPoints);
                var xAve = imageProcessor.GetCentroidX(current_input_result_image);
                var yAve = imageProcessor.GetCentroidY(current_input_result_image);
                var Value = imageProcessor.GetMaxIntensity(current_input_result_image, current_input_image);

                // The raw data is pinned so the 15-pixel profiles can be read through a pointer;
                // the handle is freed after the loop.
                var handle = GCHandle.Alloc(img.data, GCHandleType.Pinned);
                var handlePtr = handle.AddrOfPinnedObject();
                var dataPtr = (ushort*)handlePtr.ToPointer();
                var P_Width = img.Width;
                for (int i = 0; i < minPoints.Count(); i++)
                {
                    // Regions whose centroid lies within 50 pixels of any edge are skipped; on a
                    // 2048-wide image only centroids with 50 < x < 1998 are kept.
                    if (xAve[i] > 50 && xAve[i] < img.Width - 50 && yAve[i] > 50 && yAve[i] < img.Height - 50)//外側の枠を見つけて除く
                    {
                        PinholeInfomation pinholeInfomation = new PinholeInfomation(this.PinholeStandard);
                        pinholeInfomation.MaxIntensity = (int)Value[i];
                        pinholeInfomation.CentroidX = (int)xAve[i];
                        pinholeInfomation.CentroidY = (int)yAve[i];
                        // Horizontal profile of 15 pixels on the centroid row, from CentroidX - 7
                        // to CentroidX + 7; the 50-pixel border filter keeps these reads inside
                        // the image.
                        for (int x = 0; x < 15; x++)
                        {
                            var ind = P_Width * pinholeInfomation.CentroidY + pinholeInfomation.CentroidX - 7;
                            var getPixel = (dataPtr + ind)[x];
                            pinholeInfomation.XPixelData[x] = getPixel;
                        }

                        // Vertical profile of 15 pixels in the centroid column, rows CentroidY - 7
                        // to CentroidY + 7.
                        for (int y = 0; y < 15; y++)
                        {
                            var getPixel = (dataPtr + (P_Width * (pinholeInfomation.CentroidY - 7 + y)))[pinholeInfomation.CentroidX];
                            pinholeInfomation.YPixelData[y] = getPixel;
                        }

                        this.PinholeImformations.Add(pinholeInfomation);
                    }
                }

                handle.Free();
                // Each IImageData from the processor is released explicitly once the results have
                // been copied out.
                imageProcessor.ReleaseIImageData(current_input_after_threshold_image);
                imageProcessor.ReleaseIImageData(current_input_result_image);
                imageProcessor.ReleaseIImageData(current_input_image);
                input_images.Clear();

                this.TotalPinholeCount = this.PinholeImformations.Count();
                this.PassPinholeCount = this.PinholeImformations.Where(item => item.IsPass).ToList().Count();
                this.ErrorPinholeCount = this.TotalPinholeCount - this.PassPinholeCount;
                // The pass rate in percent must exceed 97 for Ver1 and 90 otherwise; 97 of 100
                // passing gives exactly 97, which fails Ver1. With no pinholes found, 0 / 0 is
                // NaN, the comparison yields false and the result is not OK.
                if(this.PinholeStandard == PinholeStandard.Ver1)
                {
                    this.IsOKPinhole = ((double)this.PassPinholeCount / (double)this.TotalPinholeCount) * 100.0f > 97;
                }
                else
                {
                    this.IsOKPinhole = ((double)this.PassPinholeCount / (double)this.TotalPinholeCount) * 100.0f > 90;
                }

                // The defect view replaces the picture with a black Bgr24 map of markers;
                // otherwise the grayscale frame is shown.
                if (this.IsShowDefect)
                {
                    var writeableBitmap = new WriteableBitmap(w, h, 96, 96, PixelFormats.Bgr24, null);
                    this.WriteBitmapDefect(writeableBitmap);
                    this.ImageSource = writeableBitmap;
                }
                else
                {
                    this.ImageSource = YCVImageWrapper.ToGrayScaledBitmap(img, this.MinContrastValue, this.MaxContrastValue);
                }
            }
            // Refreshes the pointer readout for the new frame at the stored pixel position.
            if(this.MousePosX != null && this.MousePosY != null)
            {
                if(this.MousePosX >= 0 && this.MousePosX <= w)
                {
                    if(this.MousePosY >= 0 && this.MousePosY <= h)
                    {
                        int pos = this.MousePosX.Value + this.MousePosY.Value * w;
                        this.BrightnessValue = (int)(this.currentYcvImage.data[pos]);
                    }
                }
            }
        }
        private unsafe void UpdateRainbowImage(YCVImage img, Action updateHistogram, int w, int h)
        {
            // Background subtraction happens in place on the frame. A copy of the raw data is
            // taken first and copied back at the end, so the stored frame keeps its original
            // values for later renders and saves. Between those steps, the histogram, the
            // pseudo-color bitmap, the color gauge and all shading and beam-center figures see the
            // subtracted data. SetImageInfo must therefore run before the copy-back.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            //backグランドノイズ除去
            var originalData = (ushort[])img.data.Clone();
            var handle = GCHandle.Alloc(img.data, GCHandleType.Pinned);
            var handlePtr = handle.AddrOfPinnedObject();
            ushort* dataPtr = (ushort*)(handlePtr.ToPointer());
            int conPoint=BackgroudNoise;
            for (int i = 0; i < img.data.Length; i++)
            {
                // Each pixel is lowered by BackgroudNoise, and results below zero become 0: with a
                // noise of 100, a pixel of 80 becomes 0 and one of 1100 becomes 1000.
                int imgdata = *dataPtr - conPoint;
                if (imgdata < 0)
                {
                    *dataPtr = 0;
                }
                else if (imgdata > 65535)
                {
                    *dataPtr = 0;
                }
                else
                {
                    *dataPtr = (ushort)imgdata;
                }
                dataPtr++;
            }
            handle.Free();

            updateHistogram();

            // The converter maps the window onto RGB bytes, three per pixel, hence the stride of w
            // * 3; a null result clears the displayed image.
            byte[] convResult = this.con.Convert(img.data, this.minContrastValue, this.MaxContrastValue);
            this.ImageSource = (convResult == null) ? null : BitmapSource.Create(w, h, 96, 96, PixelFormats.Rgb24, null, convResult, w * 3);
            this.UpdateColorGage(this.minContrastValue, this.maxContrastValue, this.hierarchicalCount);

            // currentImageData refers to the same array, so after the copy-back it also holds the
            // original values.
            this.currentImageData = img.data;
            this.SetImageInfo();
            Array.Copy(originalData, img.data, originalData.Length);

            // The rectangles are rebuilt for each frame: blue ones for the reporter's shading
            // regions, then a green one around the beam center just found by SetImageInfo.
            this.ShadingRects.Clear();
            if (this.IsShowRect)
            {
                foreach (var item in this.reporter.GetShadingRect(w, h, this.margine))
                {
                    var shadingRect = new ShadingRect()
                    {
                        Width = item.Width,
                        Height = item.Height,
                        Top = item.Top,
                        Left = item.Left,
                        Color = System.Windows.Media.Brushes.Blue
                    };
                    this.ShadingRects.Add(shadingRect);
                }
                // Only the first rectangle the reporter returns for the beam center is used.
                var beamCenter = this.reporter.GetShadingRect(w, h, this.CenterX, this.CenterY, this.margine).First();

                var beamCenterRect = new ShadingRect()
                {
                    Width = beamCenter.Width,
                    Height = beamCenter.Height,
                    Top = beamCenter.Top,
                    Left = beamCenter.Left,
                    Color = System.Windows.Media.Brushes.Green
                };
                this.ShadingRects.Add(beamCenterRect);
            }
            stopwatch.Stop();

        }

        private unsafe void WriteBitmapDefect(WriteableBitmap bitmap)
        {
            // Clears the whole back buffer to black, then paints a 10 by 10 square from -5 to +4
            // around each centroid. In Bgr24, byte 0 is blue and byte 1 green, so passing pinholes
            // appear blue and failing ones green. Lock, AddDirtyRect and Unlock make WPF pick up
            // the change.
            bitmap.Lock();
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int totalCount = width * height;
            byte* ptr = (byte*)bitmap.BackBuffer.ToPointer();
            for (int i = 0; i < totalCount * 3; i++)
            {
                ptr[i] = 0x00;
            }

            foreach (var item in this.PinholeImformations)
            {
                for (int y = -5; y < 5; y++)
                {
                    for (int x = -5; x < 5; x++)
                    {
                        // Rows are addressed as width * 3 bytes; the 50-pixel edge filter in
                        // UpdateImageBase keeps each square inside the bitmap.
                        var pos = (item.CentroidY + y) * width * 3 + (item.CentroidX + x) * 3;
                        if (item.IsPass)
                        {
                            (ptr + pos + 0)[0] = 0xff;
                        }
                        else
                        {
                            (ptr + pos + 1)[0] = 0xff;
                        }
                    }
                }
            }

            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            bitmap.Unlock();
        }


        private void UpdateBrightnessValue()
        {
            if(this.currentYcvImage != null)
            {
                if(this.MousePosX != null && this.MousePosY != null)
                {
                    int width = this.currentYcvImage.Width;
                    int index = this.MousePosX.Value + ((this.MousePosY.Value - 1) * width) - 1;
                    BrightnessValue = this.currentYcvImage.data[index];
                    return;
                }
            }
            this.brightnessValue = null;
        }

        private void SetImageInfo()
        {
            // Computes the shading and beam-center figures from currentImageData, which must
            // already hold the frame being analysed. For a 2048 by 2048 frame the geometric center
            // is 1023.5; a beam center at (1123.5, 1023.5) gives CenterDifX 100, a distance of 100
            // and a half-diagonal of about 1448.2, so CenterCSU is about 6.91.
            double[] aveCSU;
            // CalcShading's ratio is scaled to percent, and its output array supplies five
            // averages in the order center, top-left, top-right, bottom-left, bottom-right.
            this.ShadingCSU = this.reporter.CalcShading(this.currentImageData, this.currentYcvImage.Width, this.currentYcvImage.Height, this.margine, out aveCSU) * 100.0f;
            this.AveIntensity_CSU = aveCSU[0];
            this.AveIntensity_TopLeft = aveCSU[1];
            this.AveIntensity_TopRight = aveCSU[2];
            this.AveIntensity_BottomLeft = aveCSU[3];
            this.AveIntensity_BottomRight = aveCSU[4];

            double x;
            double y;
            this.reporter.CalcShadingCenter_FromLaser(this.currentImageData, this.currentYcvImage.Width, this.currentYcvImage.Height, (double)this.ShadingThreholdSetting / 100, out x, out y);
            this.CenterX = x;
            this.CenterY = y;
            this.CenterDifX = x - (double)(this.currentYcvImage.Width - 1) / 2;
            this.CenterDifY = y - (double)(this.currentYcvImage.Height - 1) / 2;

            var screenDiagonal = Math.Sqrt(this.currentYcvImage.Width * this.currentYcvImage.Width + this.currentYcvImage.Height * this.currentYcvImage.Height)/2;
            var distanceFromCenter = Math.Sqrt(CenterDifX * CenterDifX + CenterDifY * CenterDifY);

            this.CenterCSU = (distanceFromCenter / screenDiagonal) * 100;

            double min;
            // Shading is recomputed around the measured beam center instead of the image center;
            // both its ratio and its minimum are scaled to percent.
            this.ShadingSC = this.reporter.CalcShading_SelectCenter(this.currentImageData, this.currentYcvImage.Width, this.currentYcvImage.Height, this.margine, x, y, out var aveCSUs, out min) * 100.0f;
            this.ShadingMin = min * 100.00f; ;
            this.AveIntensity_SC = aveCSUs[0];
        }

        private void SaveSnapBase(string fileName)
        {
            // Tiff stores the raw frame, png the displayed ImageSource and any other mode a render
            // of the view control; each path goes through RunAction.
            if ((int)this.SaveMode == 0)
            {
                this.SaveSnapTiff(fileName);
            }
            else if (this.SaveMode == SaveMode.png)
            {
                this.SaveSnapPng(fileName);
            }
            else
            {
                this.SaveSnapPngWindow(fileName);
            }
        }
        private void SaveSnapTiff(string fileName)
        {
            // Encoding touches WPF objects, so it is routed through RunAction.
            Action act = new Action(() =>
            {
                this.SaveSnapTiff_Main(fileName);
            });
            this.RunAction(act);
        }
        private void SaveSnapTiff_Main(string fileName)
        {

            // Encodes the raw frame in its own pixel format; the stride is width times bits per
            // pixel divided by 8, for example 2048 * 16 / 8 = 4096 bytes for a 16-bit frame.
            BitmapSource bitsorce = BitmapSource.Create(this.currentYcvImage.Width, this.currentYcvImage.Height, YCVImage.Dpi, YCVImage.Dpi, this.currentYcvImage.Description.PixelFormat, null, this.currentYcvImage.data, this.currentYcvImage.Width * this.currentYcvImage.Description.PixelFormat.BitsPerPixel / 8);

            TiffBitmapEncoder tiffBitmapEncoder = new TiffBitmapEncoder
            {
                Compression = this.tiffCompressOption,
                Frames = { BitmapFrame.Create(bitsorce) }
            };

            // FileMode.Create overwrites an existing file of that name.
            using (FileStream strm = new FileStream(fileName, FileMode.Create))
            {
                tiffBitmapEncoder.Save(strm);
            }
        }
        private void SaveSnapPng(string fileName)
        {
            Action act = new Action(() =>
            {
                this.SaveSnapPng_Main(fileName);
            });
            this.RunAction(act);
        }
        private void SaveSnapPng_Main(string fileName)
        {
            // Encodes what is on screen, with contrast and pseudo-color applied; nothing is
            // written when no image is shown.
            if (this.imageSorce != null)
            {
                BitmapEncoder bitenco = new PngBitmapEncoder();
                bitenco.Frames.Add(BitmapFrame.Create(this.imageSorce as BitmapSource));
                using (System.IO.FileStream strm = System.IO.File.Create(fileName))
                {
                    bitenco.Save(strm);
                }
            }
        }
        private void SaveSnapPngWindow(string fileName)
        {
            Action act = new Action(() =>
            {
                this.SaveSnapPngWindow_Main(fileName);
            });
            this.RunAction(act);
        }
        private void SaveSnapPngWindow_Main(string fileName)
        {
             BitmapEncoder bitenco = new PngBitmapEncoder();
            // Captures whatever the view control currently displays, including overlays.
            bitenco.Frames.Add(BitmapFrame.Create(this.GetControlRenderTargetBitmap()));
            using (System.IO.FileStream strm = System.IO.File.Create(fileName))
            {
                bitenco.Save(strm);
            }
        }
        private void RunAction(Action act)
        {
            // Background threads, such as the live-save worker, marshal the action onto the
            // application dispatcher and wait for it; other threads run it directly. ImageSource
            // objects created on the dispatcher thread can only be read there.
            if (System.Threading.Thread.CurrentThread.IsBackground)
            {
                Application.Current.Dispatcher.Invoke(act);
            }
            else
            {
                act();
            }
        }

        /// <summary>
        /// Pinhole解析結果をCSVに保存する
        /// </summary>
        private void SavePinholeInfomation(string fileName)
        {
            // Writes one header line and one line per pinhole. The number of profile columns
            // follows the first pinhole's XPixelData length, so 15-value profiles give X1..X15 and
            // Y1..Y15; with no pinholes only the fixed columns appear. Ver1 adds three threshold
            // columns and other standards six, and each row ends with OK or NG.
            var encoding = Encoding.GetEncoding("UTF-8");
            var output = new System.IO.StreamWriter(fileName, false, encoding);

            string reaultColumn = "";
            reaultColumn += "CentroidX,";
            reaultColumn += "CentroidY,";
            reaultColumn += "MaxIntensity,";

            int count = this.PinholeImformations.FirstOrDefault()?.XPixelData.Count() ?? 0;
            for (int i = 0; i < count; i++)
                reaultColumn += "X" + (i + 1).ToString() + ",";
            for (int i = 0; i < count; i++)
                reaultColumn += "Y" + (i + 1).ToString() + ",";

            if(this.PinholeStandard == PinholeStandard.Ver1)
            {
                reaultColumn += "MaxIntensity*0.05,";
                reaultColumn += "XCOUNT,";
                reaultColumn += "YCOUNT,";
            }
            else
            {
                reaultColumn += "MaxIntensity*0.05,";
                reaultColumn += "XCOUNT,";
                reaultColumn += "YCOUNT,";
                reaultColumn += "MaxIntensity*0.85,";
                reaultColumn += "XCOUNT,";
                reaultColumn += "YCOUNT,";
            }
            // Drops the trailing comma of the header.
            reaultColumn = reaultColumn.Remove(reaultColumn.Length - 1, 1);
            output.WriteLine(reaultColumn);

            foreach (var item in this.PinholeImformations)
            {
                string parameter = "";
                parameter += item.CentroidX + ",";
                parameter += item.CentroidY + ",";
                parameter += item.MaxIntensity + ",";
                foreach (var str in item.XPixelData)
                    parameter += str + ",";
                foreach (var str in item.YPixelData)
                    parameter += str + ",";
                if(this.PinholeStandard == PinholeStandard.Ver1)
                {
                    parameter += item.UnderThreshIntensity + ",";
                    parameter += item.UnderCountX + ",";
                    parameter += item.UnderCountY + ",";
                }
                else
                {
                    parameter += item.UnderThreshIntensity + ",";
                    parameter += item.UnderCountX + ",";
                    parameter += item.UnderCountY + ",";
                    parameter += item.UpperThreshIntensity + ",";
                    parameter += item.UpperCountX + ",";
                    parameter += item.UpperCountY + ",";
                }
                parameter += item.IsPass ? "OK" : "NG";
                output.WriteLine(parameter);
            }
            output.Close();
        }

        /// <summary>
        /// 倍率補正量を算出する。
        /// </summary>
        public void CalcMagCorrection()
        {
            // Does nothing until OMCRect has positive width and height. The ratio is shown with
            // four decimals and counts as OK only strictly between 0.95 and 1.05: 1.0312 passes
            // and 1.0500 fails. Any exception marks the result NG and is replaced by a new
            // Exception thrown to the caller.
            try
            {
                if (this.OMCRect.Width > 0)
                {
                    if (this.OMCRect.Height > 0)
                    {
                        ObjectiveLens lens = this.GetCurrentObjectLens();
                        // Without a lens, a message is shown and the previous ratio and OK flag
                        // are left as they were.
                        if (lens is null)
                        {
                            MessageBox.Show("Start AdministrationTool and Reset ObjectiveLens", "Device Error");
                            return;
                        }

                        double ratio = MagnificationCalculator.Calc((double)lens.Magnification, this.CurrentTick, 6.5, this.currentYcvImage, OMCRect);
                        this.MagCorrectionRatio = ratio.ToString("F4");
                        if(ratio > 0.95 && ratio < 1.05)
                        { 
                            this.IsOKMagCorrection = true;
                        }
                        else
                        {
                            this.IsOKMagCorrection = false;
                        }
                    }
                }
            }
            catch
            {
                this.IsOKMagCorrection = false;
                this.MagCorrectionRatio = "NG";
                throw new Exception();
            }
        }
        #endregion



        #region ICommand

        #region SnapShotCommand (Take Picture)
        private RelayCommand snapShotCommand;

        /// <summary>
        /// カメラから1回の画像を取得します
        /// </summary>
        public RelayCommand SnapShotCommand
        {
            get
            {
                if (snapShotCommand == null)
                {
                    snapShotCommand = new RelayCommand(() =>
                    {
                        // Ignored while any worker is busy. IsLiveStop is cleared without setting
                        // isContinuos, so IsIdle turns false while IsLiveRun stays false; the
                        // completion handler restores the stopped state.
                        if(this.IsAllWorkerNoBusy)
                        {
                            this.IsLiveStop = false;
                            backgroundWoerkerSnap.RunWorkerAsync();
                        }
                    }, () => true);
                }
                return snapShotCommand;
            }
        }
        #endregion

        #region LiveStart (Live Start)
        private RelayCommand liveStartCommand;

        /// <summary>
        /// カメラから連続的に画像を取得します
        /// </summary>
        public ICommand LiveStartCommand
        {
            get
            {
                if (liveStartCommand == null)
                {
                    liveStartCommand
                    = new RelayCommand(() =>
                    {
                        // Ignored while any worker is busy. isContinuos is set before IsLiveStop
                        // so the IsLiveRun notification already sees true, and the LiveParameter
                        // captures exposure, gain, binning and rotation as they are at start.
                        if (this.IsAllWorkerNoBusy)
                        {
                            this.isContinuos = true;
                            this.IsLiveStop = false;
                            LiveParameter liveParameter = new LiveParameter()
                            {
                                Exposure_us = this.Exposure_us,
                                Gain = this.Gain,
                                Binning = this.SelectedBinning,
                                RotateFlipType = this.RotateFlipType
                            };
                            backgroundWoerkerLive.RunWorkerAsync(liveParameter);
                        }
                    }, () => true);
                }
                return liveStartCommand;
            }
        }
        #endregion

        #region LiveStopCommand (Stop Live)
        private RelayCommand liveStopCommand;

        /// <summary>
        /// カメラから連続的に画像を取得しているのをやめます
        /// </summary>
        public ICommand LiveStoptCommand
        {
            get
            {
                if (liveStopCommand == null)
                {
                    liveStopCommand
                    = new RelayCommand(() =>
                    {
                        // Only requests the stop: the timer halts and the flags are cleared, and
                        // the live loop or LiveWorker ends when it next reads the flag. The
                        // workers may still be busy afterwards, which is why ResumeCamera waits
                        // for them.
                        this.checkTimer.Stop();
                        this.isContinuos = false;
                        this.IsLiveStop = true;
                    }, () => true);
                }
                return liveStopCommand;
            }
        }
        #endregion

        #region SaveSnapCommand (Save Snap)

        private RelayCommand saveSnapCommand;

        /// <summary>
        /// Snap画像を保存します
        /// </summary>
        public ICommand SaveSnapCommand
        {
            get
            {
                if (saveSnapCommand == null)
                {
                    saveSnapCommand
                    = new RelayCommand(() =>
                    {
                        // Runs on the UI thread, so SaveSnapBase encodes directly. The suggested
                        // name is a timestamp plus "_" and the mode's extension, and every
                        // non-tiff mode is offered as PNG.
                        System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                        dialog.FilterIndex = 0;
                        dialog.InitialDirectory = this.SaveFolderPath;

                        if ((int)this.SaveMode == 0)
                        {
                            dialog.Filter = "Tiff File|*.tif";
                            dialog.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_.tif";
                        }
                        else
                        {
                            dialog.Filter = "PNG File|*.png";
                            dialog.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_.png";
                        }
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            this.SaveSnapBase(dialog.FileName);
                        }
                    }, () => true);
                }
                return saveSnapCommand;
            }
        }
        #endregion

        #region Select Image Saving-Folder

        private RelayCommand openFolderCommand;

        /// <summary>
        /// Explorerでフォルダを開く
        /// </summary>
        public ICommand OpenFolderCommand
        {
            get
            {
                if (openFolderCommand == null)
                {
                    openFolderCommand
                    = new RelayCommand(() =>
                    {
                        ExplorerLauncher.Launch(this.SaveFolderPath);
                    }, () => true);
                }
                return openFolderCommand;
            }
        }

        private RelayCommand changeFolderPathCommand;
        /// <summary>
        /// フォルダ参照を呼出保存フォルダを変更する
        /// </summary>
        public ICommand ChangeFolderPathCommand
        {
            get
            {
                if (changeFolderPathCommand == null)
                {
                    changeFolderPathCommand
                    = new RelayCommand(() =>
                    {
                        var dia = new System.Windows.Forms.FolderBrowserDialog();
                        dia.SelectedPath = this.SaveFolderPath;
                        if (dia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The folder is only stored here; it is created later when a live save
                            // or adjustment batch calls Directory.CreateDirectory on a subfolder,
                            // which also creates missing parents.
                            this.SaveFolderPath = dia.SelectedPath;
                        }
                    }, () => true);
                }
                return changeFolderPathCommand;
            }
        }
        #endregion

        #region BackgroundNoiseCommand (Background Calibration)
        private RelayCommand<string> changeBackgroundNoiseCommand;

        /// <summary>
        /// BackgroundNoiseを変更します
        /// </summary>
        public ICommand ChangeBackgroundNoiseCommand
        {
            get
            {
                if (changeBackgroundNoiseCommand == null)
                {
                    changeBackgroundNoiseCommand
                    = new RelayCommand<string>(param =>
                    {
                        // Any parameter other than "Manual" must be an integer string, because
                        // int.Parse throws FormatException otherwise; "100" sets the noise to 100.
                        if (param == "Manual")
                        {
                            this.BackgroudNoise = this.EditBackgroudNoise;
                        }
                        else
                        {
                            this.BackgroudNoise = int.Parse(param.ToString());
                        }

                    }, param => true);
                }
                return changeBackgroundNoiseCommand;
            }
        }
        #endregion

        #region WriteCSVPinholeInfoCommand
        private RelayCommand<string> writeCSVPinholeInfoCommand;

        /// <summary>
        /// Pinhole解析結果をCSVに保存する
        /// </summary>
        public ICommand WriteCSVPinholeInfoCommand
        {
            get
            {
                if (this.writeCSVPinholeInfoCommand == null)
                {
                    // Enabled only while IsLiveStop is true; both worker completion handlers
                    // re-raise CanExecuteChanged so the button follows the state.
                    writeCSVPinholeInfoCommand = new RelayCommand<string>(param =>
                    {
                        System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
                        saveFile.FileName = "PinholeAnalysis";
                        saveFile.DefaultExt = ".csv";
                        saveFile.Filter = "(.csv)|*.csv";
                        saveFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string fileName = saveFile.FileName;
                            this.SavePinholeInfomation(fileName);
                        }
                    }, param => this.IsLiveStop);
                }
                return this.writeCSVPinholeInfoCommand;
            }
        }
        #endregion
        #region ShowSpecialMenuCommand
        private RelayCommand showSpecialMenuCommand;

        public ICommand ShowSpecialMenuCommand
        {
            get
            {
                if (this.showSpecialMenuCommand == null)
                {
                    showSpecialMenuCommand = new RelayCommand(() =>
                    {

                    }, () => true);
                }
                return this.showSpecialMenuCommand;
            }
        }
        #endregion
        #region WriteMagCorrectionCommand
        private RelayCommand<string> writeMagCorrectionCommand;
        /// <summary>
        /// 倍率補正量をObjectiveLensCalibrationListに書き込む。
        /// </summary>
        public ICommand WriteMagCorrectionCommand
        {
            get
            {
                if (this.writeMagCorrectionCommand == null)
                {
                    // Enabled only after a passing CalcMagCorrection. On confirmation, the
                    // four-decimal ratio string is parsed back to decimal in the same current
                    // culture that formatted it and stored for the lens's ID and name. The whole
                    // calibration list is then saved to ObjectiveLensCalibrationList.xml in the
                    // calibration folder.
                    writeMagCorrectionCommand = new RelayCommand<string>(param =>
                    {
                        ObjectiveLens lens = this.GetCurrentObjectLens();
                        if(lens is null)
                        {
                            MessageBox.Show("Start AdministrationToll and Reset ObjectiveLens", "Device Error");
                            return;
                        }

                        var result = MessageBox.Show("Would you like to write <" + this.MagCorrectionRatio + "> as the correction value of <" + lens.ProductInformation.Name + ">", "Caution", MessageBoxButton.YesNo);
                        if(result == MessageBoxResult.Yes)
                        {
                            this.EquipmentProvider.ObjectiveLensCalibrationList.UpdateMagnificationRatio(lens.ID, lens.ProductInformation.Name, decimal.Parse(this.MagCorrectionRatio));
                            var file = Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml");
                            this.EquipmentProvider.ObjectiveLensCalibrationList.Save(file);
                        }
                    }, param => this.IsOKMagCorrection);
                }
                return this.writeMagCorrectionCommand;
            }
        }
        #endregion
        #region ShowMagCorrectionCommand
        private RelayCommand<string> showMagCorrectionCommand;

        /// <summary>
        /// MagCorrectionを表示する
        /// </summary>
        public ICommand ShowMagCorrectionCommand
        {
            get
            {
                if (this.showMagCorrectionCommand == null)
                {
                    // Lists each calibration entry as its name left-aligned in a 20-character
                    // field followed by its coefficient, one per line; an empty list gives an
                    // exclamation message instead.
                    showMagCorrectionCommand = new RelayCommand<string>(param =>
                    {
                        string title = "";
                        string reault = "";
                        var icon = MessageBoxImage.Asterisk;
                        foreach (var data in this.EquipmentProvider.ObjectiveLensCalibrationList)
                        {
                            var name = $"{data.Name,-20}";
                            reault += name + data.Coefficient.ToString() + Environment.NewLine;
                        }

                        if(!string.IsNullOrEmpty(reault))
                        {
                            title = "Show Magnification Correction";
                        }
                        else
                        {
                            title = "Magnification Correction Not Found";
                            reault = "There is no magnification correction data list for the objective lens.";
                            icon = MessageBoxImage.Exclamation;
                        }
                        MessageBox.Show(reault, title, MessageBoxButton.OK, icon);
                    }, param => true);
                }
                return this.showMagCorrectionCommand;
            }
        }
        #endregion

        #endregion
    }
}
