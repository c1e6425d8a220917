/*
 * Backs a WPF service screen for moving a microscope stage, Z motor, objective revolver, filter
 * wheels, valves and light sources by hand through an injected device manager. The constructor
 * reads the equipment configuration and then calls Init. Init works only when the system reports
 * Idle: it reads the stage centre and computes the centres of three wells, and XY moves are
 * allowed only inside those wells. Every move reads the motor positions back into the bound output
 * properties, redraws the lens marker on the canvas and can snap camera images. Z moves are
 * checked against per-lens pulse limits from the supplied setting.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.View;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Provider;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// Implements IComPortChangable so the serial link can be closed, reopened and checked. A
    /// successful check re-runs the same initialisation as the constructor.
    /// </summary>
    public class CommandServiceViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Canvas top of well 1 when no jig offset applies. Init adds the jig Y offset in whole
        /// canvas units to this value.
        /// </summary>
        private const int defaltWell1CanvasTop = 15;
        /// <summary>
        /// Loaded from its own ModelProvider when the object is created, separately from the equip
        /// argument. Only the camera availability properties read it.
        /// </summary>
        private readonly EquipmentConfiguration Econfig = new ModelProvider().GetModelData();

        /// <summary>
        /// XY step in pulses for the arrow buttons. It is set only by RatioChangeCommand, so it is
        /// 0 until that command runs, and until then every arrow move is a zero move.
        /// </summary>
        private int ratio;

        // X,Y Axis.
        private int stageCenterX;
        private int stageCenterY;
        /// <summary>
        /// Well centres are absolute stage pulses. They stay 0 when Init returns early on a
        /// non-idle system.
        /// </summary>
        private int well1CenterX;
        private int well1CenterY;
        private int well2CenterX;
        private int well2CenterY;
        private int well3CenterX;
        private int well3CenterY;
        /// <summary>
        /// Half-width of every well in X and radius of well 1, in stage pulses. At a stage
        /// resolution of 0.1 the ratio is 1 and this is 50000; at 0.05 it is 100000.
        /// </summary>
        private int dis1;
        /// <summary>
        /// Half-height in Y of the rectangular wells 2 and 3, scaled like dis1: 200000 at ratio 1.
        /// </summary>
        private int dis2;
        private bool isSS2k;
        private bool isCQV;
        /// <summary>
        /// Signs that map positive canvas or button offsets onto stage pulses. Both are read once
        /// from FieldStageWrap and are used as multipliers everywhere below.
        /// </summary>
        private int stageX_Direction;
        private int stageY_Direction;
        /// <summary>
        /// Pulses of this stage per 0.1-unit pulse: 0.1 divided by the configured XY resolution. A
        /// resolution of 0 throws DivideByZeroException in the constructor, because the division is
        /// in decimal.
        /// </summary>
        private decimal xyStageResolutionRatio;


        /// <summary>
        /// Bound to the well 1 shape so that the drawing follows the jig's Y offset.
        /// </summary>
        private int well1CanvasTop;
        private bool isEnableMotorControl;
        private int xMotorOutput;
        private int yMotorOutput;
        private int zMotorInput;
        private int zMotorOutput;
        private double lensPosRectangelCanvasLeft;
        private double lensPosRectangelCanvasTop;
        /// <summary>
        /// Always six slots, one per revolver position 1 to 6. A slot's ObjectiveLens is null when
        /// nothing is configured or detected there.
        /// </summary>
        private List<RadioButtonData> objectiveLensSources;
        private List<LightSourceData> lightSources;
        private List<RadioButtonData> filterSources;
        private List<RadioButtonData> filterSources2;

        private bool isCheckCamera1;
        private bool isCheckCamera2;

        /// <summary>
        /// Looks for camera port number 1 in the configuration loaded by the field initialiser. Its
        /// result does not depend on the equip argument.
        /// </summary>
        public bool IsCamera1Enabled => this.Econfig.CameraPortInfos.Any(cam => cam.Number == 1);
        public bool IsCamera2Enabled => this.Econfig.CameraPortInfos.Any(cam => cam.Number == 2);

        /// <summary>
        /// Supplied by the view. CameraSnap calls it only when the matching camera checkbox is
        /// ticked, and skips it while it is null.
        /// </summary>
        public Func<bool> CameraSnapBase { get; set; }
        public Func<bool> CameraSnapBase2 { get; set; }

        public IDeviceManageable DeviceManager { get; set; }

        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        /// <summary>
        /// The wells are drawn in canvas units of 1 mm, which is 10000 pulses at a resolution of
        /// 0.1 um per pulse: the ratio scales the pulse distances to the stage's own resolution.
        /// Well 1 (the dish) is a circle of radius 5 mm, wells 2 and 3 (the slides) are 10 x 40 mm,
        /// as the click offsets of the well shapes give (5, and 5 x 20 from the corner).
        /// </summary>
        public CommandServiceViewModel(EquipmentConfiguration equip, IDeviceManageable deviceManager, CommandServiceSetting setting)
        {
            this.DeviceManager = deviceManager;
            // Null when the manager lacks the extended interface. Init then treats the system as
            // not idle, and the filter wheel, disk and valve commands would dereference null.
            this.ExtendedDeviceManager = deviceManager as IExtendedDeviceManageable;
            this.setting = setting;
            // Maps each limit's lens name to its pulse limit. A null name becomes the empty key,
            // which GetZMoveLimit uses as the fallback. Two entries with the same name, or two
            // without a name, make ToDictionary throw ArgumentException.
            this.zMoveLimitDic = setting.ZMoveLimits.ToDictionary(limit => limit.LensName ?? string.Empty, limit => limit.Pulse);

            this.isSS2k = equip.HandlingMachineType.IsSS2000();
            this.isCQV = EnumExtendMethod.IsCQV(equip.MachineType);
            this.stageX_Direction = Welbetor.LS.ICM.Model.Models.FieldStageWrap.XOffsetDirection;
            this.stageY_Direction = Welbetor.LS.ICM.Model.Models.FieldStageWrap.YOffsetDirection;
            // Example: with an XY resolution of 0.05 this gives 2, so every pulse constant below
            // is doubled.
            this.xyStageResolutionRatio = 0.1M / equip.MotorsSpecification.XYStageResolution;
            this.dis1 = (int)(50000 * this.xyStageResolutionRatio);
            this.dis2 = (int)(200000 * this.xyStageResolutionRatio);
            // Upper bound for Z input in pulses, with the fraction truncated by the int cast. For
            // example, a limit of 10 and a resolution of 0.5 give 20000.
            this.MaxZMotorPulse = (int)(equip.MotorsSpecification.ZMotorLimit * 1000 / equip.MotorsSpecification.ZMotorResolution);

            this.objectiveLensAutomaticDetection = equip.ObjectiveLensAutomaticDetection;
            this.allObjectiveLensList = equip.ObjectiveLenses;
            // Builds a slot for each position 1 to 6 and attaches the first configured lens whose
            // RevolverPosition matches. InitLens may later replace that lens with one it detects.
            this.ObjectiveLensSources = Enumerable.Range(1, 6).Select(pos => new RadioButtonData
            {
                Index = pos,
                ObjectiveLens = equip.ObjectiveLenses.FirstOrDefault(lens => lens.RevolverPosition == pos),
            }).ToList();
            // The type of each configured light source decides later whether Start and Stop drive
            // the beam device by index or the single BF device.
            this.LightSources = equip.LightSourceList.Select(item => new LightSourceData { IsLaser = item is Laser, Name = item.Name, Index = item.LightSourceIndex }).ToList();
            // Filters are split by wheel. Each button's Index is the filter's position on its
            // wheel, which FilterWheelCommand receives encoded as wheel*100+position.
            this.FilterSources = equip.EmissionFilters.Where(filter => filter.FilterWheelIndex == 1).Select(filter => new RadioButtonData { Name = filter.Name, Index = filter.FilterWheelPosition }).ToList();
            this.filterSources2 = equip.EmissionFilters.Where(filter => filter.FilterWheelIndex == 2).Select(filter => new RadioButtonData { Name = filter.Name, Index = filter.FilterWheelPosition }).ToList();

            // Runs last because Init and DrawLensPosition use the ratio, the directions and the
            // lens slots set above.
            this.Init();
            this.DrawLensPosition();
        }

        public int Well1CanvasTop
        {
            get
            {
                return this.well1CanvasTop;
            }
            set
            {
                this.well1CanvasTop = value;
                RaisePropertyChanged("Well1CanvasTop");
            }
        }

        public bool IsEnableMotorControl
        {
            get
            {
                return this.isEnableMotorControl;
            }

            set
            {
                this.isEnableMotorControl = value;
                RaisePropertyChanged("IsEnableMotorControl");
            }
        }

        public int XMotorOutput
        {
            get
            {
                return this.xMotorOutput;
            }

            set
            {
                this.xMotorOutput = value;
                RaisePropertyChanged("XMotorOutput");
            }
        }

        public int YMotorOutput
        {
            get
            {
                return this.yMotorOutput;
            }

            set
            {
                this.yMotorOutput = value;
                RaisePropertyChanged("YMotorOutput");
            }
        }

        public int ZMotorInput
        {
            get
            {
                return this.zMotorInput;
            }

            set
            {
                this.zMotorInput = value;
                RaisePropertyChanged("ZMotorInput");
            }
        }

        public int ZMotorOutput
        {
            get
            {
                return this.zMotorOutput;
            }

            set
            {
                this.zMotorOutput = value;
                RaisePropertyChanged("ZMotorOutput");
            }
        }

        public int MaxZMotorPulse
        {
            get
            {
                return this.maxZMotorPulse;
            }

            set
            {
                this.maxZMotorPulse = value;
                RaisePropertyChanged("MaxZMotorPulse");
            }
        }

        public double LensPosRectangelCanvasLeft
        {
            get
            {
                return this.lensPosRectangelCanvasLeft;
            }

            set
            {
                this.lensPosRectangelCanvasLeft = value;
                RaisePropertyChanged("LensPosRectangelCanvasLeft");
            }
        }

        public double LensPosRectangelCanvasTop
        {
            get
            {
                return this.lensPosRectangelCanvasTop;
            }

            set
            {
                this.lensPosRectangelCanvasTop = value;
                RaisePropertyChanged("LensPosRectangelCanvasTop");
            }
        }

        public List<RadioButtonData> ObjectiveLensSources
        {
            get
            {
                return this.objectiveLensSources;
            }

            set
            {
                this.objectiveLensSources = value;
            }
        }

        public List<LightSourceData> LightSources
        {
            get
            {
                return this.lightSources;
            }

            set
            {
                this.lightSources = value;
            }
        }

        public List<RadioButtonData> FilterSources
        {
            get
            {
                return this.filterSources;
            }
            set
            {
                this.filterSources = value;
            }
        }

        public List<RadioButtonData> FilterSources2
        {
            get
            {
                return this.filterSources2;
            }
        }

        #region Cvq

        private bool isLensMaintenance;
        public bool IsLensMaintenance
        {
            get
            {
                return this.isLensMaintenance;
            }
            set
            {
                this.isLensMaintenance = value;
                RaisePropertyChanged(nameof(this.IsLensMaintenance));

                // Leaving maintenance mode returns the revolver to the selected slot's position.
                if (!this.isLensMaintenance)
                {
                    // 対物レンズ位置に戻す
                    var rb = this.ObjectiveLensSources.SingleOrDefault(item => item.IsSelected);
                    // SingleOrDefault throws if more than one slot is selected. With none
                    // selected, the revolver is left where it is.
                    if (rb != null)
                    {
                        this.DeviceManager.DeviceMSRevolver.SetPos(rb.Index);
                    }
                }
            }
        }

        private bool isSv1_1;
        public bool IsSv1_1
        {
            get { return this.isSv1_1; }
            set { this.isSv1_1 = value; RaisePropertyChanged(nameof(this.IsSv1_1)); }
        }

        private bool isSv1_2;
        public bool IsSv1_2
        {
            get { return this.isSv1_2; }
            set { this.isSv1_2 = value; RaisePropertyChanged(nameof(this.IsSv1_2)); }
        }

        private bool isSv2_1;
        public bool IsSv2_1
        {
            get { return this.isSv2_1; }
            set { this.isSv2_1 = value; RaisePropertyChanged(nameof(this.IsSv2_1)); }
        }

        private bool isSv2_2;
        public bool IsSv2_2
        {
            get { return this.isSv2_2; }
            set { this.isSv2_2 = value; RaisePropertyChanged(nameof(this.IsSv2_2)); }
        }

        private bool isSv3_1;
        public bool IsSv3_1
        {
            get { return this.isSv3_1; }
            set { this.isSv3_1 = value; RaisePropertyChanged(nameof(this.IsSv3_1)); }
        }

        private bool isSv3_2;
        public bool IsSv3_2
        {
            get { return this.isSv3_2; }
            set { this.isSv3_2 = value; RaisePropertyChanged(nameof(this.IsSv3_2)); }
        }

        private bool isSv4_1;
        public bool IsSv4_1
        {
            get { return this.isSv4_1; }
            set { this.isSv4_1 = value; RaisePropertyChanged(nameof(this.IsSv4_1)); }
        }

        private bool isSv4_2;
        public bool IsSv4_2
        {
            get { return this.isSv4_2; }
            set { this.isSv4_2 = value; RaisePropertyChanged(nameof(this.IsSv4_2)); }
        }

        private bool isSv5_1;
        public bool IsSv5_1
        {
            get { return this.isSv5_1; }
            set { this.isSv5_1 = value; RaisePropertyChanged(nameof(this.IsSv5_1)); }
        }

        private bool isSv5_2;
        public bool IsSv5_2
        {
            get { return this.isSv5_2; }
            set { this.isSv5_2 = value; RaisePropertyChanged(nameof(this.IsSv5_2)); }
        }

        private bool isSv6_1;
        public bool IsSv6_1
        {
            get { return this.isSv6_1; }
            set { this.isSv6_1 = value; RaisePropertyChanged(nameof(this.IsSv6_1)); }
        }

        private bool isSv6_2;
        public bool IsSv6_2
        {
            get { return this.isSv6_2; }
            set { this.isSv6_2 = value; RaisePropertyChanged(nameof(this.IsSv6_2)); }
        }

        /// <summary>
        /// Keeps each valve's two flags as a complementary pair: true puts _1 on and _2 off. An
        /// index outside 1 to 6 changes nothing.
        /// </summary>
        private void SetSv(int index, bool isCheck)
        {
            switch (index)
            {
                case 1:
                    this.IsSv1_1 = isCheck;
                    this.IsSv1_2 = !isCheck;
                    break;
                case 2:
                    this.IsSv2_1 = isCheck;
                    this.IsSv2_2 = !isCheck;
                    break;
                case 3:
                    this.IsSv3_1 = isCheck;
                    this.IsSv3_2 = !isCheck;
                    break;
                case 4:
                    this.IsSv4_1 = isCheck;
                    this.IsSv4_2 = !isCheck;
                    break;
                case 5:
                    this.IsSv5_1 = isCheck;
                    this.IsSv5_2 = !isCheck;
                    break;
                case 6:
                    this.IsSv6_1 = isCheck;
                    this.IsSv6_2 = !isCheck;
                    break;
            }
        }

        #endregion

        private bool isSnap;
        public bool IsSnap
        {
            get
            {
                return this.isSnap;
            }
            set
            {
                this.isSnap = value;
                RaisePropertyChanged(nameof(this.IsSnap));
            }
        }

        private bool isContinuous;
        public bool IsContinuous
        {
            get
            {
                return this.isContinuous;
            }
            set
            {
                this.isContinuous = value;
                RaisePropertyChanged(nameof(this.IsContinuous));
            }
        }

        public bool IsCheckCamera1
        {
            get
            {
                return this.isCheckCamera1;
            }
            set
            {
                this.isCheckCamera1 = value;
                RaisePropertyChanged(nameof(this.IsCheckCamera1));
            }
        }

        public bool IsCheckCamera2
        {
            get
            {
                return this.isCheckCamera2;
            }
            set
            {
                this.isCheckCamera2 = value;
                RaisePropertyChanged(nameof(this.IsCheckCamera2));
            }
        }

        #region [CQV]

        private bool isIdle;
        public bool IsIdle
        {
            get
            {
                return this.isIdle;
            }
            set
            {
                this.isIdle = value;
                RaisePropertyChanged(nameof(this.IsIdle));
            }
        }
        #endregion

        /// <summary>
        /// Moves the stage to a point inside a chosen well. posX and posY are pulse offsets from
        /// that well's centre, with positive Y meaning up on the canvas. If the well changes, Z is
        /// raised first and restored afterwards when the limit allows.
        /// </summary>
        public void XYMoveAmangWells(int wellNumber, int posX, int posY)
        {
            // ウェルにジグの有無
            this.IsEnableMotorControl = this.HasJig(out var jigOffsetY);
            // Movement is refused and motor control disabled unless HasJig recognises the attached
            // jig ID.
            if (!this.isEnableMotorControl)
            {
                MessageBox.Show("It can't move stage because of Inserting Jig holder.");
                return;
            }

            // Refreshes the cached outputs first, because the well test below must use the stage's
            // real position.
            var moveList = this.DeviceManager.DeviceStage.GetMove(0);
            this.XMotorOutput = moveList[0];
            this.YMotorOutput = moveList[1];
            // Classifies a point by the first well that contains it, testing wells 1, 2 and 3 in
            // that order. 0 means outside all of them.
            Func<int, int, int> checkWell = (xPos, yPos) =>
            {
                if (IsInWell1(xPos, yPos))
                {
                    return 1;
                }
                else if (IsInWell2(xPos, yPos))
                {
                    return 2;
                }
                else if (IsInWell3(xPos, yPos))
                {
                    return 3;
                }
                return 0;
            };
            // A stage outside every well stops the move before anything is driven.
            var currentWell = checkWell(this.XMotorOutput, this.YMotorOutput);
            if (currentWell == 0)
            {
                MessageBox.Show("Error");
                return;
            }

            var tempX = 0;
            var tempY = 0;
            var isMoveZ = false;
            var currentZ = 0;
            // Z is saved and escaped only when the move crosses to another well. Moves within one
            // well keep Z where it is.
            if (wellNumber != currentWell)
            {
                isMoveZ = true;

                currentZ = this.DeviceManager.DeviceZMotor.GetMove();

                // レンズ保護のため、ステージ移動前にZ軸を上げる
                this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.ESCAPE);
                this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
            }

            // Well 2 and well 1 are matched explicitly; any other number, including 3, selects
            // well 3's centre.
            tempX = (wellNumber == 2 ? this.well2CenterX : wellNumber == 1 ? this.well1CenterX : this.well3CenterX);
            tempY = (wellNumber == 2 ? this.well2CenterY : wellNumber == 1 ? this.well1CenterY : this.well3CenterY);

            // Y is subtracted because the canvas Y axis grows downwards. This mirrors the negation
            // in DrawLensPosition. Example: centre Y 1000000, posY 30000 and direction 1 give
            // 970000.
            tempX = tempX + posX * this.stageX_Direction;
            tempY = tempY - posY * this.stageY_Direction;

            // The target must lie in some well, though not necessarily the requested one.
            // Otherwise the stage is not moved.
            if (checkWell(tempX, tempY) > 0)
            {
                // An absolute move; reading the position back afterwards gives the outputs the
                // actual reached pulses.
                this.DeviceManager.DeviceStage.SetMove(0, tempX, tempY);

                var moveOutputList = this.DeviceManager.DeviceStage.GetMove(0);
                this.XMotorOutput = moveOutputList[0];
                this.YMotorOutput = moveOutputList[1];
                this.DrawLensPosition();

                // The saved Z is restored only if it is within the lens limit for the new
                // position. Otherwise a message is shown and Z is left at the escape position.
                if (isMoveZ)
                {
                    if (IsZMoveEnabled(currentZ))
                    {
                        // ダイレクトで移動
                        this.DeviceManager.DeviceZMotor.SetMove(currentZ);
                        this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
                    }
                    else
                    {
                        ShowZMoveLimitMessage();
                    }
                }

                // Snaps after the stage and Z have settled, so the images belong to the new
                // position.
                this.CameraSnap();
            }
        }

        #region [Service]

        /// <summary>
        /// Maps the revolver's reported position to its slot. A position with no slot, or an empty
        /// slot, gives null.
        /// </summary>
        public ObjectiveLens GetCurrentObjectLens()
        {
            var position = this.DeviceManager.DeviceMSRevolver.GetPos();
            // Positions 1 to 6 are unique in the list, so SingleOrDefault finds at most one match.
            var revolverData = this.ObjectiveLensSources.SingleOrDefault(item => item.Index == position);
            ObjectiveLens answer = null;
            if (revolverData != null)
            {
                answer = revolverData.ObjectiveLens;
            }

            return answer;
        }

        /// <summary>
        /// Lens used to look up the Z limit. It is set in Init and after each lens change, and
        /// stays null when the current slot is empty.
        /// </summary>
        private ObjectiveLens SelectedObjectiveLens;

        /// <summary>
        /// When true and the extended manager exists, InitLens replaces the configured slot lenses
        /// with ones detected by bit value.
        /// </summary>
        private bool objectiveLensAutomaticDetection;
        private List<ObjectiveLens> allObjectiveLensList;

        /// <summary>
        /// Returns early unless the system is Idle. In that case the well centres stay at zero, and
        /// DrawLensPosition does nothing because it checks the same flag. A machine without the
        /// extended devices (the ICM) reports no system state, so it is not idle.
        /// </summary>
        private void Init()
        {
            this.IsIdle = this.ExtendedDeviceManager?.DeviceSystemUtility.GetSystemState() == SystemState.Idle;
            if (!this.isIdle)
            {
                return;
            }

            // ジグの有無を確認する
            this.IsEnableMotorControl = this.HasJig(out var jigOffsetY);

            // The stage centre is the reference for all well centres and for the canvas marker, so
            // it must be read before those are computed.
            this.stageCenterX = this.DeviceManager.DeviceUtility.GetMotorPosPulse(1, 1);
            this.stageCenterY = this.DeviceManager.DeviceUtility.GetMotorPosPulse(2, 1);

            // At ratio 1 and X direction 1, well 1 lies 370000 pulses below the centre in X. The
            // constant is truncated to int after scaling, then given the direction's sign.
            this.well1CenterX = this.stageCenterX - (int)(370000.00M * this.xyStageResolutionRatio) * this.stageX_Direction;
            // The jig Y offset moves each well centre in Y. This line and the Y lines for wells 2
            // and 3 multiply by stageY_Direction.
            this.well1CenterY = this.stageCenterY - (int)(jigOffsetY[0] * this.xyStageResolutionRatio) * this.stageY_Direction;
            // Integer division drops the fraction. The CQV jig offset 122500 adds 12, giving a top
            // of 27; with no offset the top stays 15.
            this.Well1CanvasTop = defaltWell1CanvasTop + jigOffsetY[0] / 10000;

            this.well2CenterX = this.stageCenterX;
            this.well2CenterY = this.stageCenterY - (int)(jigOffsetY[1] * this.xyStageResolutionRatio) * this.stageY_Direction;

            // At ratio 1 and direction 1, well 3 lies 385000 pulses above the centre in X; well 2
            // keeps the centre X.
            this.well3CenterX = this.stageCenterX + (int)(385000.00M * this.xyStageResolutionRatio) * this.stageX_Direction; ;
            this.well3CenterY = this.stageCenterY - (int)(jigOffsetY[2] * this.xyStageResolutionRatio) * this.stageY_Direction;


            // Read before InitLens runs, so it is the lens taken from the slot list as built in
            // the constructor.
            this.SelectedObjectiveLens = GetCurrentObjectLens(); ;
            this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
            // The Z input box starts at the INSTRUMENT teach position rather than the current Z.
            this.ZMotorInput = this.DeviceManager.DeviceZMotor.GetTeachPos(IZMotor_Pos.INSTRUMENT);


            InitLens();
        }

        /// <summary>
        /// レンズの検出
        /// </summary>
        private void InitLens()
        {
            // Detection needs the extended revolver, so a plain device manager keeps the
            // configured lenses.
            var deviceManager = this.DeviceManager as IExtendedDeviceManageable;
            if (!this.objectiveLensAutomaticDetection || deviceManager == null)
            {
                return;
            }

            foreach (var radioButtonData in this.ObjectiveLensSources)
            {
                // Each slot is queried by its revolver position, and the reported type is compared
                // as an int bit value.
                var bitvalue = (int)deviceManager.DeviceMSRevolverExtended.GetObjType(radioButtonData.Index);
                if (bitvalue == 0 || bitvalue == 63)
                {
                    // 0 : None、 63 : Err
                    radioButtonData.ObjectiveLens = null;
                    continue;
                }

                // An unknown bit value with no matching lens also leaves the slot empty.
                radioButtonData.ObjectiveLens = this.allObjectiveLensList.FirstOrDefault(lens => lens.BitValue == bitvalue);
            }
        }

        /// <summary>
        /// ジグ有無の確認
        /// </summary>
        private bool HasJig(out int[] jigOffsetY)
        {
            // A type of 0 from attachment 2 means no jig. Any other value is compared to the known
            // jig IDs after formatting.
            var id = this.DeviceManager.DeviceAttachment.GetType(2); // ジグID
            // Every call starts from zero offsets. Only the CQV jig replaces them, and only well 1
            // gets a non-zero Y offset.
            jigOffsetY = new[] { 0, 0, 0 };
            var hasJig = false;

            if (0 != id)
            {
                // Pads the ID to six digits so it can match the string constants. For example, 42
                // becomes "000042".
                var jId = id.ToString("D6");
                if (jId == AdditionalAttachment.ID_Jig)
                {
                    hasJig = true;
                }
                else if (jId == AdditionalAttachment.ID_Jig_CQV)
                {
                    hasJig = true;
                    jigOffsetY = new[] { 122500, 0, 0 };    // CQV
                }

            }

            return hasJig;
        }

        /// <summary>
        /// カメラのスナップ処理
        /// </summary>
        private void CameraSnap()
        {
            // Light is switched on only around the snaps and only when Snap is ticked. Both
            // cameras share one exposure window.
            if (this.IsSnap)
            {
                this.StartLaserCommand.Execute(null);
            }

            // Each camera fires only when both its checkbox is ticked and the view has supplied a
            // delegate.
            if (this.IsCheckCamera1 && this.CameraSnapBase != null)
            {
                this.CameraSnapBase();
            }

            if (this.IsCheckCamera2 && this.CameraSnapBase2 != null)
            {
                this.CameraSnapBase2();
            }

            // Stops every light source, not only the checked ones, because StopLaserCommand does
            // not look at IsChecked.
            if (this.IsSnap)
            {
                this.StopLaserCommand.Execute(null);
            }
        }

        private RelayCommand<object> xyMoveCommand;
        /// <summary>
        /// The command is created once on first access and then reused. The parameter is a
        /// direction name such as "LeftUp".
        /// </summary>
        public ICommand XYMoveCommand
        {
            get
            {
                if (this.xyMoveCommand == null)
                {
                    // Both delegates call ToString on the parameter, so the bound CommandParameter
                    // has to be set.
                    this.xyMoveCommand = new RelayCommand<object>(para =>
                    {
                        var s = para.ToString();
                        this.XYMove(s);
                    }, para => this.XYMoveCanExecute(para.ToString()));
                }

                return this.xyMoveCommand;
            }
        }

        private void XYMove(string parameter)
        {
            this.GetXYMovePulse(parameter, out var posX, out var posY);
            // A relative move by the computed offsets, unlike the absolute SetMove used when
            // moving between wells.
            this.DeviceManager.DeviceStage.SetMovePlus(0, posX, posY);

            // The reached position is read back so later CanExecute checks start from the real
            // position.
            var moveOutputList = this.DeviceManager.DeviceStage.GetMove(0);
            this.XMotorOutput = moveOutputList[0];
            this.YMotorOutput = moveOutputList[1];
            this.DrawLensPosition();
            this.CameraSnap();
        }

        /// <summary>
        /// Allows a step only when the resulting point stays inside one of the three wells. This
        /// uses the cached outputs, which each move refreshes.
        /// </summary>
        private bool XYMoveCanExecute(string parameter)
        {
            this.GetXYMovePulse(parameter, out var posX, out var posY);

            // Example: output X 1000000, ratio 1000, direction 1 and "Right" test X 1001000
            // against the well bounds.
            var tmpX = this.XMotorOutput + posX;
            var tmpY = this.YMotorOutput + posY;
            var isW1 = this.IsInWell1(tmpX, tmpY);
            var isW2 = this.IsInWell2(tmpX, tmpY);
            var isW3 = this.IsInWell3(tmpX, tmpY);

            return isW1 || isW2 || isW3;
        }

        /// <summary>
        /// Turns a direction name into pulse offsets of plus or minus ratio, signed by the stage
        /// directions. For example, "LeftUp" with ratio 1000 and both directions 1 gives (-1000,
        /// +1000).
        /// </summary>
        private void GetXYMovePulse(string parameter, out int posX, out int posY)
        {
            posX = 0;
            posY = 0;
            // A null or unrecognised name leaves both offsets at 0, which becomes a zero-length
            // move.
            if (parameter == null)
            {
                return;
            }

            if (parameter.ToString() == "LeftUp")
            {
                posX = posX - this.ratio * this.stageX_Direction;
                posY = posY + this.ratio * this.stageY_Direction;
            }
            else if (parameter.ToString() == "Up")
            {
                posY = posY + this.ratio * this.stageY_Direction;
            }
            else if (parameter.ToString() == "RightUp")
            {
                posX = posX + this.ratio * this.stageX_Direction;
                posY = posY + this.ratio * this.stageY_Direction;
            }
            else if (parameter.ToString() == "Left")
            {
                posX = posX - this.ratio * this.stageX_Direction;
            }
            else if (parameter.ToString() == "Right")
            {
                posX = posX + this.ratio * this.stageX_Direction;
            }
            else if (parameter.ToString() == "LeftDown")
            {
                posX = posX - this.ratio * this.stageX_Direction;
                posY = posY - this.ratio * this.stageY_Direction;
            }
            else if (parameter.ToString() == "Down")
            {
                posY = posY - this.ratio * this.stageY_Direction;
            }
            else if (parameter.ToString() == "RightDown")
            {
                posX = posX + this.ratio * this.stageX_Direction;
                posY = posY - this.ratio * this.stageY_Direction;
            }
        }

        /// <summary>
        /// Circle test against dis1, with the boundary excluded. Math.Pow works in double, so
        /// squaring distances such as 50000 (2.5e9) does not overflow int.
        /// </summary>
        private bool IsInWell1(int tmpX, int tmpY)
        {
            return Math.Pow((tmpX - this.well1CenterX), 2) + Math.Pow((tmpY - this.well1CenterY), 2) < Math.Pow(this.dis1, 2);
        }

        /// <summary>
        /// Open rectangle of plus or minus dis1 in X and plus or minus dis2 in Y around the well
        /// centre. Wells 2 and 3 differ only in their centre.
        /// </summary>
        private bool IsInWell2(int tmpX, int tmpY)
        {
            return tmpX > this.well2CenterX - this.dis1 && tmpX < this.well2CenterX + this.dis1 &&
                  tmpY > this.well2CenterY - this.dis2 && tmpY < this.well2CenterY + this.dis2;
        }

        private bool IsInWell3(int tmpX, int tmpY)
        {
            return tmpX > this.well3CenterX - this.dis1 && tmpX < this.well3CenterX + this.dis1 &&
            tmpY > this.well3CenterY - this.dis2 && tmpY < this.well3CenterY + this.dis2;
        }

        /// <summary>
        /// Places the lens marker on the canvas in 1-unit-per-10000-pulse scale, relative to the
        /// stage centre. Skipped when not idle, because the centre is then unknown.
        /// </summary>
        private void DrawLensPosition()
        {
            if (!this.isIdle)
            {
                return;
            }

            // Re-reads the stage position so the marker and the outputs agree even when called on
            // its own.
            var moveOutputList = this.DeviceManager.DeviceStage.GetMove(0);
            this.XMotorOutput = moveOutputList[0];
            this.YMotorOutput = moveOutputList[1];
            var diffX = this.XMotorOutput - this.stageCenterX;
            var diffY = this.YMotorOutput - this.stageCenterY;
            // Example at ratio 1 and direction 1: diffX 50000 gives 50000/10000 + 59 = 64, so the
            // stage centre maps to left 59.
            this.LensPosRectangelCanvasLeft = (double)diffX / (10000.0 * (double)this.xyStageResolutionRatio) * this.stageX_Direction + 60 - 1;
            // Negated because canvas Y grows downwards. diffY is an int, but dividing it by a
            // double keeps the fraction; the centre maps to top 19.
            this.LensPosRectangelCanvasTop = -(diffY / (10000.0 * (double)this.xyStageResolutionRatio) * this.stageY_Direction) + 20 - 1;
        }

        /// <summary>
        /// メンテナンス用の回転数を取得する
        /// </summary>
        private int GetLensMaintenancePosition(int i, out int offsetPulse)
        {
            // Converts a button index to a revolver slot, shifted by 1 on SS2000 and by 3
            // otherwise, and wrapped past 6. Example: index 5 gives slot 6 on SS2000, and 8 - 6 =
            // 2 otherwise.
            var position = this.isSS2k ? i + 1 : i + 3;

            offsetPulse = 0;
            // On CQV an extra revolver pulse offset is set: 2500 for indexes up to 3, 1500 above.
            // LensChangeCommand applies it after positioning.
            if (this.isCQV)
            {
                if (i <= 3)
                {
                    offsetPulse = 2500;
                }
                else if (i > 3)
                {
                    offsetPulse = 1500;
                }
            }

            if (position <= 6)
            {
                return position;
            }

            return position - 6;
        }

        private RelayCommand<object> ratioChangeCommand;
        /// <summary>
        /// The parameter must parse as an int. int.Parse throws on anything else, and the step then
        /// stays unchanged.
        /// </summary>
        public ICommand RatioChangeCommand
        {
            get
            {
                if (this.ratioChangeCommand == null)
                {
                    this.ratioChangeCommand = new RelayCommand<object>(para =>
                    {
                        this.ratio = int.Parse(para.ToString());
                    }, para => true);
                }

                return this.ratioChangeCommand;
            }
        }


        #region Z移動
        private CommandServiceSetting setting;
        private int maxZMotorPulse;
        private Dictionary<string, int> zMoveLimitDic;


        /// <summary>
        /// ZLimitSettingファイルから上限を取得
        /// </summary>
        private int? GetZMoveLimit()
        {
            // Null means no limit applies. The limit is used only with a known lens, a recognised
            // jig, and the stage inside well 2.
            int? limitPulse = null;
            var lens = this.SelectedObjectiveLens;
            if (lens != null && this.isEnableMotorControl && this.IsInWell2(XMotorOutput, YMotorOutput))
            {
                var key = string.Empty;
                var find = false;
                // An exact lens product name wins. Otherwise the empty key, which comes from limit
                // entries without a lens name, serves as the default for all lenses.
                if (this.zMoveLimitDic.ContainsKey(lens.ProductInformation.Name))
                {
                    key = lens.ProductInformation.Name;
                    find = true;
                }
                else if (this.zMoveLimitDic.ContainsKey(string.Empty))
                {
                    key = string.Empty;
                    find = true;
                }

                if (find)
                {
                    limitPulse = this.zMoveLimitDic[key];
                }
            }

            return limitPulse;
        }

        /// <summary>
        /// Passes when no limit applies or when the pulse is at or below the limit, so a target
        /// equal to the limit is allowed.
        /// </summary>
        private bool IsZMoveEnabled(int testPulse)
        {
            var isOK = false;

            var limitPulse = this.GetZMoveLimit();
            if (limitPulse != null)
            {
                if (testPulse <= limitPulse.Value)
                {
                    isOK = true;
                }
            }
            else
            {
                isOK = true;
            }

            return isOK;
        }

        /// <summary>
        /// Looks the limit up again for the text. If it is null now, only the first line is shown.
        /// </summary>
        private void ShowZMoveLimitMessage()
        {
            var message = new StringBuilder();
            message.AppendLine("It has been reached the upper limit of moving the z-motor.");

            var limitPulse = this.GetZMoveLimit();
            if (limitPulse != null)
            {
                message.AppendLine("The upper limit pulse is " + limitPulse.Value + ".");
            }

            // Owned by the main window so the box stays in front of it.
            MessageBox.Show(Application.Current.MainWindow, message.ToString(), "Z Move Limit", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }


        private RelayCommand zMoveCommand;
        /// <summary>
        /// Z移動
        /// </summary>
        public ICommand ZMoveCommand
        {
            get
            {
                if (this.zMoveCommand == null)
                {
                    this.zMoveCommand = new RelayCommand(() =>
                    {
                        // Checks the absolute target from the input box, not the current position.
                        if (this.IsZMoveEnabled(this.ZMotorInput))
                        {
                            this.DeviceManager.DeviceZMotor.SetMove(this.ZMotorInput);
                            this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
                            this.CameraSnap();
                        }
                        else
                        {
                            this.ShowZMoveLimitMessage();
                        }
                    }, () => true);
                }

                return this.zMoveCommand;
            }
        }

        private RelayCommand<object> zMovePlusCommand;
        /// <summary>
        /// Z移動（パルスを加算）
        /// </summary>
        public ICommand ZMovePlusCommand
        {
            get
            {
                if (this.zMovePlusCommand == null)
                {
                    this.zMovePlusCommand = new RelayCommand<object>(para =>
                    {
                        // The parameter is a signed pulse step and must parse as an int, or
                        // int.Parse throws.
                        var plus = int.Parse(para.ToString());

                        // Tests the resulting position, current output plus step, before moving.
                        // Example: output 1000 and step -200 test 800.
                        if (this.IsZMoveEnabled(this.ZMotorOutput + plus))
                        {
                            this.DeviceManager.DeviceZMotor.SetMovePlus(plus);
                            this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
                            this.CameraSnap();
                        }
                        else
                        {
                            this.ShowZMoveLimitMessage();
                        }

                    }, para => true);
                }

                return this.zMovePlusCommand;
            }
        }
        #endregion

        private RelayCommand startLaserCommand;
        /// <summary>
        /// Laser発振
        /// </summary>
        public ICommand StartLaserCommand
        {
            get
            {
                if (this.startLaserCommand == null)
                {
                    this.startLaserCommand = new RelayCommand(() =>
                    {
                        // Only checked sources are switched on, each at its own intensity.
                        foreach (LightSourceData lightSource in this.LightSources)
                        {
                            if (lightSource.IsChecked)
                            {
                                if (lightSource.IsLaser)
                                {
                                    this.DeviceManager.DeviceBeam.SetIntensity(lightSource.Index, (float)lightSource.Intensity);
                                    // For lasers the intensity is set before SetSH with 1;
                                    // StopLaserCommand reverses this order with 0.
                                    this.DeviceManager.DeviceBeam.SetSH(lightSource.Index, 1);
                                }
                                else
                                {
                                    // All non-laser sources drive the same BF device, so with
                                    // several checked the last one's intensity wins.
                                    this.DeviceManager.DeviceBF.SetIntensity(lightSource.Intensity);
                                    this.DeviceManager.DeviceBF.SetPower(1);
                                }
                            }
                        }
                    }, () => true);
                }

                return this.startLaserCommand;
            }
        }
        private RelayCommand stopLaserCommand;
        /// <summary>
        /// Laser発振停止
        /// </summary>
        public ICommand StopLaserCommand
        {
            get
            {
                if (this.stopLaserCommand == null)
                {
                    this.stopLaserCommand = new RelayCommand(() =>
                    {
                        foreach (LightSourceData lightSource in this.LightSources)
                        {
                            if (lightSource.IsLaser)
                            {
                                // Every laser gets SetSH with 0 and then intensity 0, whatever its
                                // checkbox says.
                                this.DeviceManager.DeviceBeam.SetSH(lightSource.Index, 0);
                                this.DeviceManager.DeviceBeam.SetIntensity(lightSource.Index, 0);
                            }
                            else
                            {
                                this.DeviceManager.DeviceBF.SetIntensity(0);
                                this.DeviceManager.DeviceBF.SetPower(0);
                            }
                        }
                    }, () => true);
                }

                return this.stopLaserCommand;
            }
        }


        private RelayCommand<int> filterWheelCommand;

        public ICommand FilterWheelCommand
        {
            get
            {
                if (this.filterWheelCommand == null)
                {
                    this.filterWheelCommand = new RelayCommand<int>(para =>
                    {
                        // The parameter packs the wheel and position as wheel*100+position. For
                        // example, 205 gives wheel 2, position 5. Any wheel other than 1 or 2 is
                        // ignored.
                        int ch = para / 100;
                        int pos = para % 100;

                        if (ch == 1)
                        {
                            this.ExtendedDeviceManager.DeviceFWExtended.SetPos(IFilterWheelCH.CH1, pos);
                        }
                        else if (ch == 2)
                        {
                            this.ExtendedDeviceManager.DeviceFWExtended.SetPos(IFilterWheelCH.CH2, pos);
                        }
                    }, para => true);
                }

                return this.filterWheelCommand;
            }
        }

        #region [CQV]

        private RelayCommand csuRUNCommand;
        public ICommand CSURUNCommand
        {
            get
            {
                if (csuRUNCommand == null)
                {
                    this.csuRUNCommand = new RelayCommand(() =>
                    {
                        this.DeviceManager.DeviceCSU.Run();
                    }, () => true);
                }

                return this.csuRUNCommand;
            }
        }

        private RelayCommand csuStopCommand;
        public ICommand CSUStopCommand
        {
            get
            {
                if (csuStopCommand == null)
                {
                    this.csuStopCommand = new RelayCommand(() =>
                    {
                        this.DeviceManager.DeviceCSU.Stop();

                    }, () => true);
                }

                return this.csuStopCommand;
            }
        }

        private RelayCommand csuPassCommand;
        public ICommand CSUPassCommand
        {
            get
            {
                if (csuPassCommand == null)
                {
                    this.csuPassCommand = new RelayCommand(() =>
                    {
                        // Task.Run(...).Wait() blocks the calling thread until SetPosition
                        // returns. An exception thrown there comes back wrapped in an
                        // AggregateException.
                        Task.Run(() =>
                        {
                            this.ExtendedDeviceManager.DeviceDiskRefuge.SetPosition(1);
                        }).Wait();
                    }, () => true);
                }

                return this.csuPassCommand;
            }
        }

        private RelayCommand throughPassCommand;
        public ICommand ThroughPassCommand
        {
            get
            {
                if (throughPassCommand == null)
                {
                    this.throughPassCommand = new RelayCommand(() =>
                    {
                        Task.Run(() =>
                        {
                            this.ExtendedDeviceManager.DeviceDiskRefuge.SetPosition(2);
                        }).Wait();
                    }, () => true);
                }

                return this.throughPassCommand;
            }
        }

        private RelayCommand getValveStateCommand;
        public ICommand GetValveStateCommand
        {
            get
            {
                if (getValveStateCommand == null)
                {
                    this.getValveStateCommand = new RelayCommand(() =>
                    {
                        // Reads every valve channel except Unknown. ToList forces the lazy Select
                        // to run; without it no valve would be read and no flag set.
                        Enum.GetValues(typeof(SolenoidValveCh)).Cast<SolenoidValveCh>().Where(c => c != SolenoidValveCh.Unknown).Select(index =>
                         {
                             var answer = (int)this.ExtendedDeviceManager.DeviceSolenoidValve.GetPos(index);
                             // Any non-zero port value counts as checked and sets the channel's _1
                             // flag.
                             this.SetSv((int)index, Convert.ToBoolean(answer));

                             return answer;
                         }).ToList();
                    }, () => true);
                }

                return this.getValveStateCommand;
            }
        }

        private RelayCommand<string> setValveStateCommand;
        public ICommand SetValveStateCommand
        {
            get
            {
                if (setValveStateCommand == null)
                {
                    this.setValveStateCommand = new RelayCommand<string>(commandParameter =>
                    {
                        // 10の位：Ch、1の位：COMまたはNO
                        int ch = int.Parse(commandParameter) / 10;
                        // Example: "31" gives channel 3, port 1, and sets IsSv3_1 on and IsSv3_2
                        // off. A non-numeric parameter makes int.Parse throw before any valve is
                        // touched.
                        int pos = int.Parse(commandParameter) % 10;

                        this.ExtendedDeviceManager.DeviceSolenoidValve.SetPos((SolenoidValveCh)ch, (SolenoidValvePort)pos);
                        // The flags follow the requested port instead of a read-back, and only
                        // port 1 counts as checked.
                        this.SetSv(ch, pos == 1);
                    }, commandParameter => true);
                }

                return this.setValveStateCommand;
            }
        }
        #endregion


        /// <summary>
        /// レンズ位置へ移動
        /// </summary>
        private RelayCommand moveStageTolensChangePositionCommand;
        public ICommand MoveStageToLensExChangePositionCommand
        {
            get
            {
                if (moveStageTolensChangePositionCommand == null)
                {
                    this.moveStageTolensChangePositionCommand = new RelayCommand(() =>
                    {
                        // 条件なしで移動
                        var warningMessage = "Do you want to move stage for Lens change position? If so,  Please be careful!";
                        // The action is passed to the warning dialog rather than run directly, so
                        // the move depends on what the dialog does with it. Z goes to MOUSE before
                        // the stage moves.
                        var action = new Action(() =>
                        {
                            // レンズ保護のため、ステージ移動前にZ軸を上げる
                            this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.MOUSE);
                            this.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.LENSCHANGE);

                            // Only Z is refreshed here. The XY outputs and the lens marker keep
                            // their old values until the next XY move or redraw.
                            this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
                        });

                        var wnd = new WarningWindow(warningMessage, action) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        wnd.ShowDialog();


                    }, () => true);
                }

                return this.moveStageTolensChangePositionCommand;
            }
        }

        /// <summary>
        /// 測定位置へ移動
        /// </summary>
        private RelayCommand moveStageToCenterPositionCommand;
        public ICommand MoveStageToCenterCommand
        {
            get
            {
                if (moveStageToCenterPositionCommand == null)
                {
                    this.moveStageToCenterPositionCommand = new RelayCommand(() =>
                    {
                        // 条件なしで移動
                        var warningMessage = "Do you want to move stage for center position? If so,  Please be careful!";
                        var action = new Action(() =>
                        {
                            // レンズ保護のため、ステージ移動前にZ軸を上げる
                            this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.MOUSE);
                            // Moves to the stage's WELL_1 taught position and does not use the
                            // well centre computed in Init.
                            this.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.WELL_1);

                            this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();
                        });

                        var wnd = new WarningWindow(warningMessage, action) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        wnd.ShowDialog();


                    }, () => true);
                }

                return this.moveStageToCenterPositionCommand;
            }

        }

        /// <summary>
        /// 対物レンズ切替
        /// </summary>
        private RelayCommand<int> lensChangeCommand;
        public ICommand LensChangeCommand
        {
            get
            {
                if (lensChangeCommand == null)
                {
                    // The parameter is a slot number, or a button index when maintenance mode is
                    // on.
                    this.lensChangeCommand = new RelayCommand<int>(param =>
                    {
                        int posi = param;
                        int offsetPulse = 0;
                        if (this.IsLensMaintenance)
                        {
                            posi = this.GetLensMaintenancePosition(posi, out offsetPulse);
                        }

                        // レンズ保護のため、ステージ移動前にZ軸を上げる
                        this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.MOUSE);

                        // Z is raised to MOUSE before the revolver turns, and the selected lens is
                        // read straight after positioning. It therefore ignores the maintenance
                        // offset pulses that follow.
                        this.DeviceManager.DeviceMSRevolver.SetPos(posi);
                        this.SelectedObjectiveLens = this.GetCurrentObjectLens();
                        if (offsetPulse != 0)
                        {
                            this.DeviceManager.DeviceMSRevolver.SetMovePlus(offsetPulse);
                        }

                        // The Z output is refreshed last so it shows the MOUSE position that was
                        // reached.
                        this.ZMotorOutput = this.DeviceManager.DeviceZMotor.GetMove();

                    }, param => true);
                }

                return this.lensChangeCommand;
            }
        }
        #endregion

        #region [MouseDown------------------------------------
        private RelayCommand<object> well1MouseDownEvent;
        public RelayCommand<object> Well1MouseDownEvent
        {
            get
            {
                return this.well1MouseDownEvent ?? (this.well1MouseDownEvent = new RelayCommand<object>(sender =>
                {
                    // The click position is relative to the clicked shape. Subtracting 5 makes it
                    // relative to well 1's centre; for example, a click at (8, 5) gives (3, 0).
                    var p = Mouse.GetPosition(sender as Ellipse);

                    this.MouseDownCommonEvent(well: 1, x: p.X - 5, y: p.Y - 5);

                }, sender => true));
            }
        }

        private RelayCommand<object> well2MouseDownEvent;
        public RelayCommand<object> Well2MouseDownEvent
        {
            get
            {
                return this.well2MouseDownEvent ?? (this.well2MouseDownEvent = new RelayCommand<object>(sender =>
                {
                    var p = Mouse.GetPosition(sender as Rectangle);

                    // Rectangular wells use a centre of (5, 20) within the shape. A click at (5,
                    // 10) gives (0, -10), which is up in canvas terms.
                    this.MouseDownCommonEvent(well: 2, x: p.X - 5, y: p.Y - 20);

                }, sender => true));
            }
        }

        private RelayCommand<object> well3MouseDownEvent;
        public RelayCommand<object> Well3MouseDownEvent
        {
            get
            {
                return this.well3MouseDownEvent ?? (this.well3MouseDownEvent = new RelayCommand<object>(sender =>
                {
                    var p = Mouse.GetPosition(sender as Rectangle);
                    this.MouseDownCommonEvent(well: 3, x: p.X - 5, y: p.Y - 20);

                }, sender => true));
            }
        }

        private void MouseDownCommonEvent(int well, double x, double y)
        {
            // Canvas units are scaled to pulses with 10000 per unit times the resolution ratio.
            // Example: x = 3 at ratio 1 gives 30000. The int cast truncates any fraction.
            var tmpX = (int)(x * 10000 * (double)this.xyStageResolutionRatio);
            var tmpY = (int)(y * 10000 * (double)this.xyStageResolutionRatio);

            this.XYMoveAmangWells(well, tmpX, tmpY);
        }

        #endregion

        #region [IComPortChangable implementations]

        public void Open()
        {
            // ReOpen is called only on a closed device, so an open link is left alone.
            if (!this.DeviceManager.RemoteDevice.IsOpened)
            {
                this.DeviceManager.RemoteDevice.ReOpen();
            }
        }

        public void Close()
        {
            if (this.DeviceManager.RemoteDevice.IsOpened)
            {
                this.DeviceManager.RemoteDevice.Close();
            }
        }

        public bool CheckConnection()
        {
            // The check uses a system version query as its test call on the remote device.
            var checker = new ComPortChecker
            {
                SerialDevice = this.DeviceManager.RemoteDevice,
                TryCommunication = () =>
                {
                    this.DeviceManager.DeviceUtility.GetSystemVersion();
                }
            };

            // After a successful check, Init and DrawLensPosition run again so the idle state,
            // well centres and marker reflect the reconnected hardware.
            if (checker.CheckConnection())
            {
                this.Init(); // もし、起動時にデバイスが使われてたらここで例外が出る
                this.DrawLensPosition();
                return true;
            }

            return false;
        }
        #endregion


    }
}
