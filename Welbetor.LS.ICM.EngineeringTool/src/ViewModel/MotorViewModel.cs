/*
 * Backs the WPF motor engineering screen with bindable properties and MvvmLight relay commands
 * that drive the stage, revolver, Z motor, autofocus and sample loader through the injected device
 * manager. Several commands run long device routines on a thread-pool task between LockMenuItem
 * and ReleaseMenuItem on EngineeringToolViewModel.Current. Those routines include the sensor-edge
 * scans, the attachment bit searches and the stage flatness measurement. Their results land in
 * properties whose notifications OnPropertyChanged sends back to the UI dispatcher. Search
 * commands fill PulseX, PulseY, PulseXOfbitPos/PulseYOfbitPos and LensPulse, and separate teach
 * commands then write those values into device slots with SetMotorPosPulse, with SaveMemory called
 * by SysSavemem or SetPulseCommand. Machine flags read in the constructor pick the search
 * constants, the three AF measurement points and which search and teach routine runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.View;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// MotorView ViewModel
    /// </summary>
    public class MotorViewModel : INotifyPropertyChanged, IComPortChangable
    {
        #region デバイス情報、モデル、定数
        /// <summary>
        /// Numeric indices for stage calls: X (0) goes to DeviceStage.GetPos in doorOpen and to the
        /// SetMove overload that takes both an X and a Y pulse, and Y (1) plus 1 gives the default
        /// PosY slot of 2. Single-axis SetMove calls use IStage_DeviceCH instead.
        /// </summary>
        private enum IStage_DeviceIndex
        {
            X = 0,
            Y = 1,
        }

        /// <summary>
        /// デバイス情報
        /// </summary>
        public IDeviceManageable DeviceManager { get; set; }
        /// <summary>
        /// Set by an as-cast in the constructor, so it is null when the injected manager does not
        /// implement IExtendedDeviceManageable. SetParameterForAF and the revolver teaching
        /// commands dereference it without a check.
        /// </summary>
        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        /// <summary>
        /// レボルバ関連
        /// </summary>
        public MSRevolverModel MSRevolverModel { get; set; }

        /// <summary>
        /// 対物レンズ設定内容
        /// </summary>
        public List<ObjectiveLens> ObjectiveLenses { get; set; }

        /// <summary>
        /// Provider 情報
        /// </summary>
        public EquipmentProvider EquipmentProvider { get; set; }

        /// <summary>
        /// Only read through afSearchTopLimit_pulse, which fetches the AF top limit from it on
        /// every access, so later changes to this shared MotorSetting object reach later AF runs.
        /// </summary>
        private MotorSetting setting;

        //CQ用
        private bool isCQ1 = false;

        //OXS用
        private bool isSS2k = false;
        /// <summary>
        /// Divisor that turns the fixed offsets in the CQ-style search and teach routines into
        /// pulses. The 0.1 initializer is always replaced in the constructor by the configured
        /// XYStageResolution.
        /// </summary>
        private decimal xyStageResolution = 0.1m;
        /// <summary>
        /// Default ICM resolution divided by the configured one. It scales the 1000-pulse search
        /// step in findAttachmentBitPulseForCQ, for example a ratio of 2 gives a 2000-pulse step.
        /// </summary>
        private decimal xyStageResolutionRatio = 1.0m;
        /// <summary>
        /// Sign factor of +1 or -1 per axis, set from the reverse-offset settings, that flips every
        /// offset and scan direction in the CQ-style routines.
        /// </summary>
        private int stageX_Direction = 1;
        private int stageY_Direction = 1;

        /// <summary>
        /// [x, y] stage pulse pairs for the three AF measurement points used by GetXYStageFlatness;
        /// the constructor replaces all three for SS2000 and IDL machines. CalcFlatness uses only
        /// the x gap between B2 and B11 and the y gap between G2 and B2.
        /// </summary>
        private int[] pulseB2 = new int[] { 244700, 673600 };
        private int[] pulseB11 = new int[] { 1054700, 673600 };
        private int[] pulseG2 = new int[] { 244700, 223600 };
        /// <summary>
        /// Z pulse the Z motor is sent to before and after each AF measurement in GetAfResult; the
        /// constructor overrides it for IDL machines.
        /// </summary>
        private int AfStartingPos_pulse = 180175;
        #endregion

        #region プロパティ

        /// <summary>
        /// Reads the machine flags and applies per-machine constants first, then stores the
        /// collaborators, then derives direction signs and resolution values from equip.
        /// </summary>
        public MotorViewModel(EquipmentProvider equipmentProvider, EquipmentConfiguration equip, MotorSetting setting, IDeviceManageable deviceManager)
        {
            this.isCQ1 = equipmentProvider.IsCQ1;
            this.isSS2k = equipmentProvider.IsSS2000;

            // SS2000 is tested before the IDL machine type, so an SS2000 provider gets the SS2000
            // points and keeps the default AF start pulse and visible sensor-teaching controls.
            if (this.isSS2k)
            {
                this.pulseB2 = new int[] { 280000, 224000 };
                this.pulseB11 = new int[] { 1090000, 224000 };
                this.pulseG2 = new int[] { 280000, 674000 };
            }
            else if (equipmentProvider.MachineType == EMachineType.IDL)
            {
                // Assigned during construction, before any view can have subscribed, so
                // OnPropertyChanged returns early and only the stored value matters when the view
                // binds.
                this.StagePositionSensorTeachingVisibility = Visibility.Collapsed;
                this.pulseB2 = new int[] { 502605, 86211 };
                this.pulseB11 = new int[] { 97605, 86211 };
                this.pulseG2 = new int[] { 502605, 311211 };
                this.AfStartingPos_pulse = 181000;
            }

            this.DeviceManager = deviceManager;
            this.ExtendedDeviceManager = deviceManager as IExtendedDeviceManageable;
            // Stores the list reference from equip, so SetParameterForAF searches the same list
            // object that the configuration holds.
            this.ObjectiveLenses = equip.ObjectiveLenses;
            this.EquipmentProvider = equipmentProvider;

            this.setting = setting;

            // Each axis gets -1 when the equipment reports that stage offset as reversed,
            // otherwise +1.
            this.stageX_Direction = EquipmentProvider.GetReverseOfStageXOffset(equip) ? -1 : 1;
            this.stageY_Direction = EquipmentProvider.GetReverseOfStageYOffset(equip) ? -1 : 1;
            this.xyStageResolution = equip.MotorsSpecification.XYStageResolution;
            // Decimal division: a default resolution of 0.1 and a configured 0.05 give a ratio of
            // 2. A configured resolution of 0 makes this line throw DivideByZeroException.
            this.xyStageResolutionRatio = MotorsSpecification.GenDefault_ICM().XYStageResolution / equip.MotorsSpecification.XYStageResolution;
        }

        /// <summary>
        /// Number of single-pulse revolver steps DetectTeachingPosition takes, and the span limit
        /// UpdateLensPulse applies between the off and on edges.
        /// </summary>
        private int _searchWidth = 1875;

        /// <summary>
        /// X方向ティーチングパルスリスト
        /// </summary>
        private List<int> lensPulse = new List<int>() { 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Six pulse values indexed by lens; 0 marks a lens with no usable result, and
        /// SetPulseCommand skips zeros. Only assigning a new list raises the change notification,
        /// which is why UpdateLensPulse builds a copy instead of editing elements in place.
        /// </summary>
        public List<int> LensPulse
        {
            get { return lensPulse; }
            set
            {
                lensPulse = value;
                OnPropertyChanged(nameof(LensPulse));
            }
        }

        /// <summary>
        /// Lens位置取得対象チェック
        /// </summary>
        private List<bool> isTargetLenss = new List<bool>() { false, false, false, false, false, false };
        /// <summary>
        /// Lens selection flags with the same indexing as LensPulse. Both revolver commands loop
        /// over this list's Count and use the same index into LensPulse, so LensPulse must be at
        /// least as long.
        /// </summary>
        public List<bool> IsTargetLens
        {
            get { return isTargetLenss; }
            set
            {
                isTargetLenss = value;
                OnPropertyChanged(nameof(IsTargetLens));
            }
        }

        public int SearchWidth
        {
            get { return _searchWidth; }
            set
            {
                _searchWidth = value;
                OnPropertyChanged(nameof(SearchWidth));
            }
        }

        /// <summary>
        /// AFリミットパルス取得
        /// </summary>
        private int afSearchTopLimit_pulse
        {
            // Read live from the MotorSetting on each access and passed to AF_ExecMode2 as the
            // search limit.
            get { return setting.AfSearchTopLimit_pulse; }
        }



        /// <summary>
        /// 初期化の開始可否フラグ
        /// </summary>
        private bool startEnableB = true;
        /// <summary>
        /// Cleared while a long-running command works and set again when it finishes. The commands'
        /// CanExecute delegates always return true and never consult it.
        /// </summary>
        public bool StartEnableB
        {
            get { return this.startEnableB; }
            set { this.startEnableB = value; this.OnPropertyChanged(nameof(StartEnableB)); }
        }

        /// <summary>
        /// メッセージ(X軸ティーチング処理)
        /// </summary>
        private string xResultTeachingTB;
        /// <summary>
        /// Shows "Finding..." while the X edge scan runs, then "OK" or "NG" from its MotorResult.
        /// </summary>
        public string XResultTeachingTB
        {
            get { return this.xResultTeachingTB; }
            set { this.xResultTeachingTB = value; this.OnPropertyChanged(nameof(XResultTeachingTB)); }
        }

        /// <summary>
        /// メッセージ(Y軸ティーチング処理)
        /// </summary>
        private string yResultTeachingTB;
        public string YResultTeachingTB
        {
            get { return this.yResultTeachingTB; }
            set { this.yResultTeachingTB = value; this.OnPropertyChanged(nameof(YResultTeachingTB)); }
        }
        
        
        /// <summary>
        /// 現在位置情報(X元パルス)
        /// </summary>
        private int currentPosX;
        public int CurrentPosX
        {
            get { return this.currentPosX; }
            set { this.currentPosX = value; this.OnPropertyChanged(nameof(CurrentPosX)); }
        }

        /// <summary>
        /// ステージ原点ティーチング可視状態
        /// </summary>
        private Visibility stagePositionSensorTeachingVisibility = Visibility.Visible;
        /// <summary>
        /// Collapsed by the constructor for IDL machines, visible otherwise.
        /// </summary>
        public Visibility StagePositionSensorTeachingVisibility
        {
            get { return this.stagePositionSensorTeachingVisibility; }
            set { this.stagePositionSensorTeachingVisibility = value; this.OnPropertyChanged(nameof(StagePositionSensorTeachingVisibility)); }
        }

        /// <summary>
        /// 移動予定位置情報(X元パルス)
        /// </summary>
        private int currentPulseX;
        /// <summary>
        /// First element of DeviceStage.GetMove for the X channel, filled by UpdateXstageInfo
        /// together with CurrentPosX.
        /// </summary>
        public int CurrentPulseX
        {
            get { return this.currentPulseX; }
            set { this.currentPulseX = value; this.OnPropertyChanged(nameof(CurrentPulseX)); }
        }

        /// <summary>
        /// X軸登録位置情報(ティーチングタブ)
        /// </summary>
        private int posX = 2;
        /// <summary>
        /// Slot number TeachPosX passes to SetMotorPosPulse together with PulseX; defaults to 2.
        /// </summary>
        public int PosX
        {
            get { return this.posX; }
            set { this.posX = value; this.OnPropertyChanged(nameof(PosX)); }
        }

        /// <summary>
        /// X移動補正パルス
        /// </summary>
        private int pulseX = 0;
        /// <summary>
        /// Midpoint found by findXPosSCenter, or -1 when that scan fails. TeachPosX writes whatever
        /// value is stored here, including -1.
        /// </summary>
        public int PulseX
        {
            get { return this.pulseX; }
            set { this.pulseX = value; this.OnPropertyChanged(nameof(PulseX)); }
        }

        /// <summary>
        /// X外位置設定
        /// </summary>
        private bool teachingXEnableB = false;
        /// <summary>
        /// Set true by a successful findXPosSCenter.
        /// </summary>
        public bool TeachingXEnableB
        {
            get { return this.teachingXEnableB; }
            set { this.teachingXEnableB = value; this.OnPropertyChanged(nameof(TeachingXEnableB)); }
        }

        /// <summary>
        /// 現在位置情報(Y元パルス)
        /// </summary>
        private int currentPosY;
        public int CurrentPosY
        {
            get { return this.currentPosY; }
            set { this.currentPosY = value; this.OnPropertyChanged(nameof(CurrentPosY)); }
        }

        /// <summary>
        /// 移動予定位置情報(Y元パルス)
        /// </summary>
        private int currentPulseY;
        public int CurrentPulseY
        {
            get { return this.currentPulseY; }
            set { this.currentPulseY = value; this.OnPropertyChanged(nameof(CurrentPulseY)); }
        }

        /// <summary>
        /// Y軸登録位置情報(ティーチングタブ)
        /// </summary>
        private int posY = (int)IStage_DeviceIndex.Y + 1;
        /// <summary>
        /// (int)Y + 1 = 2, the same default slot as PosX.
        /// </summary>
        public int PosY
        {
            get { return this.posY; }
            set { this.posY = value; this.OnPropertyChanged(nameof(PosY)); }
        }
        /// <summary>
        /// Y移動パルス
        /// </summary>
        private int pulseY = 0;
        /// <summary>
        /// Midpoint found by findYPosSCenter, or -1 when that scan fails; TeachPosY writes it to
        /// slot PosY.
        /// </summary>
        public int PulseY
        {
            get { return this.pulseY; }
            set { this.pulseY = value; this.OnPropertyChanged(nameof(PulseY)); }
        }

        /// <summary>
        /// Y軸IN OUT用外位置設定
        /// </summary>
        private bool teachingYEnableB = false;
        public bool TeachingYEnableB
        {
            get { return this.teachingYEnableB; }
            set { this.teachingYEnableB = value; this.OnPropertyChanged(nameof(TeachingYEnableB)); }
        }

        /// <summary>
        /// IN/OUTセンサーティーチング結果メッセージ
        /// </summary>
        private string resultGetBitPosPulseTB;
        public string ResultGetBitPosPulseTB
        {
            get { return this.resultGetBitPosPulseTB; }
            set { this.resultGetBitPosPulseTB = value; this.OnPropertyChanged(nameof(ResultGetBitPosPulseTB)); }
        }

        /// <summary>
        /// ビットX位置情報
        /// </summary>
        private int pulseXOfbitPos;
        /// <summary>
        /// Bit centre from the attachment searches, or -1 after a failed one. The teach routines
        /// read the backing fields directly, so they compute slot values from whatever is stored: 0
        /// before any search, -1 after a failure.
        /// </summary>
        public int PulseXOfbitPos
        {
            get { return this.pulseXOfbitPos; }
            set { this.pulseXOfbitPos = value; this.OnPropertyChanged(nameof(PulseXOfbitPos)); }
        }

        /// <summary>
        /// ビットY位置情報
        /// </summary>
        private int pulseYOfbitPos;
        public int PulseYOfbitPos
        {
            get { return this.pulseYOfbitPos; }
            set { this.pulseYOfbitPos = value; this.OnPropertyChanged(nameof(PulseYOfbitPos)); }
        }

        /// <summary>
        /// X,Y外位置設定
        /// </summary>
        private bool teachingXYEnableB = false;
        /// <summary>
        /// True only after an attachment search finds both axes; the failure paths of all three
        /// searches reset it to false.
        /// </summary>
        public bool TeachingXYEnableB
        {
            get { return this.teachingXYEnableB; }
            set { this.teachingXYEnableB = value; this.OnPropertyChanged(nameof(TeachingXYEnableB)); }
        }

        /// <summary>
        /// ZLeftUpperTB
        /// </summary>
        private int zLeftUpperTB = 0;
        /// <summary>
        /// AF result pulse at the B2 point; ZRightUpperTB and ZLowerLeftTB hold the B11 and G2
        /// results, all compared by CalcFlatness.
        /// </summary>
        public int ZLeftUpperTB
        {
            get { return this.zLeftUpperTB; }
            set { this.zLeftUpperTB = value; this.OnPropertyChanged(nameof(ZLeftUpperTB)); }
        }

        /// <summary>
        /// ZRightUpperTB
        /// </summary>
        private int zRightUpperTB = 0;
        public int ZRightUpperTB
        {
            get { return this.zRightUpperTB; }
            set { this.zRightUpperTB = value; this.OnPropertyChanged(nameof(ZRightUpperTB)); }
        }

        /// <summary>
        /// ZLowerLeftTB
        /// </summary>
        private int zLowerLeftTB = 0;
        public int ZLowerLeftTB
        {
            get { return this.zLowerLeftTB; }
            set { this.zLowerLeftTB = value; this.OnPropertyChanged(nameof(ZLowerLeftTB)); }
        }

        /// <summary>
        /// X軸ステージたわみ量(定型化)
        /// </summary>
        private double xDegreeTB;
        /// <summary>
        /// Absolute slope figure from CalcFlatness, compared with 1 to set XResultSTDegTB.
        /// </summary>
        public double XDegreeTB
        {
            get { return this.xDegreeTB; }
            set { this.xDegreeTB = value; this.OnPropertyChanged(nameof(XDegreeTB)); }
        }

        /// <summary>
        /// Y軸ステージたわみ量(定型化)
        /// </summary>
        private double yDegreeTB;
        public double YDegreeTB
        {
            get { return this.yDegreeTB; }
            set { this.yDegreeTB = value; this.OnPropertyChanged(nameof(YDegreeTB)); }
        }

        /// <summary>
        /// 実行結果StageTab
        /// </summary>
        private string xResultSTDegTB;
        /// <summary>
        /// "OK" or "NG" from CalcFlatness, or "NG" when the GetStageFlatness task throws.
        /// </summary>
        public string XResultSTDegTB
        {
            get { return this.xResultSTDegTB; }
            set { this.xResultSTDegTB = value; this.OnPropertyChanged(nameof(XResultSTDegTB)); }
        }

        /// <summary>
        /// 実行結果StageTab
        /// </summary>
        private string yResultSTDegTB;
        public string YResultSTDegTB
        {
            get { return this.yResultSTDegTB; }
            set { this.yResultSTDegTB = value; this.OnPropertyChanged(nameof(YResultSTDegTB)); }
        }

        #endregion

        #region 実処理

        /// <summary>
        /// ドアオープン
        /// </summary>
        /// <returns></returns>
        private MotorResult doorOpen()
        {
            // Always returns OK; the only decision is the argument passed to
            // DeviceSampleLoader.Exec.
            var result = MotorResult.OK;

            var stagePos = this.DeviceManager.DeviceStage.GetPos((int)IStage_DeviceIndex.X);
            // Exec receives false when the stage position equals IStage_Pos.IN and true for any
            // other position value.
            var isInPos = (IStage_Pos.IN == stagePos);

            this.DeviceManager.DeviceSampleLoader.Exec(isInPos ? false : true);

            return result;
        }

        /// <summary>
        /// X外位置設定処理
        /// </summary>
        private MotorResult findXPosSCenter()
        {
            // Scans the X channel downward from a fixed start in 500-pulse steps. It records the
            // first pulse where sensor 1 reads 1 and the first later pulse where it reads 0, and
            // stores their midpoint in PulseX. At most 499 positions are sampled, so the farthest
            // position reached is the start minus 249000.
            MotorResult result = MotorResult.OK;
            // SS2000 machines start the scan 20500 pulses higher than other machines.
            int stepPulse = (isSS2k ? 1910500 : 1890000);
            int onPulse = 0;
            int offPulse = 0;

            int sensorStateBefore = 0;
            int sensorState = 0;

            int subPulse = 500;

            // Safe mode is switched on for the scan and switched off after it for both the OK and
            // NG outcomes.
            this.DeviceManager.DeviceUtility.SetSafeMode(1);

            int loop = 0;
            // The counter starts at 1, so a scan that never breaks leaves loop equal to 500, which
            // is the failure test below.
            for (loop = 1; loop < 500; loop++)
            {

                sensorState = this.checkXSensorState(stepPulse);

                // Only the first 0-to-1 change is recorded; further 1 readings leave onPulse alone
                // because sensorStateBefore stays 1.
                if (sensorState == 1 && sensorStateBefore != 1)
                {
                    onPulse = stepPulse;
                    sensorStateBefore = 1;
                }
                else if (sensorState == 0 && sensorStateBefore == 1)
                {
                    // The scan stops at the first 0 after an on reading, so offPulse is the first
                    // position past the sensor band, not the last one inside it.
                    offPulse = stepPulse;
                    break;
                }


                stepPulse -= subPulse;
            }

            // Reached when no complete on-then-off pair was seen, which includes a sensor that
            // turned on but never off within range.
            if (loop == 500)
            {
                this.PulseX = -1;
                result = MotorResult.NG;
            }
            else
            {
                // Example: start 1890000, first on at 1885000 and first off at 1880000 give PulseX
                // = 1882500.
                this.PulseX = (onPulse + offPulse) / 2;
                this.TeachingXEnableB = true;
            }

            this.DeviceManager.DeviceUtility.SetSafeMode(0);

            return result;
        }

        /// <summary>
        /// Xステージセンサーステート確認
        /// </summary>
        /// <param name="pulse"></param>
        /// <returns></returns>
        private int checkXSensorState(int pulse)
        {
            // Moves the X channel to an absolute pulse, then reads sensor 1 of that channel, so
            // each reading belongs to the position just commanded.
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.X, pulse);
            return this.DeviceManager.DeviceStage.GetSensor((int)IStage_DeviceCH.X, 1);
        }


        /// <summary>
        /// Y外位置設定処理
        /// </summary>
        private MotorResult findYPosSCenter()
        {
            MotorResult result = MotorResult.OK;
            // Same scan as findXPosSCenter on the Y channel, starting at 856000 on SS2000 machines
            // and 500000 otherwise.
            int stepPulse = (isSS2k ? 856000 : 500000);
            int onPulse = 0;
            int offPulse = 0;

            int sensorStateBefore = 0;
            int sensorState = 0;

            int subPulse = 500;

            DeviceManager.DeviceUtility.SetSafeMode(1);

            int loop = 0;
            for (loop = 1; loop < 500; loop++)
            {
                sensorState = this.checkYSensorState(stepPulse);

                if (sensorState == 1 && sensorStateBefore != 1)
                {
                    onPulse = stepPulse;
                    sensorStateBefore = 1;
                }
                else if (sensorState == 0 && sensorStateBefore == 1)
                {
                    offPulse = stepPulse;
                    break;
                }

                stepPulse -= subPulse;
            }

            // As in the X scan, 500 means all 499 steps ran without a break.
            if (loop == 500)
            {
                this.PulseY = -1;
                result = MotorResult.NG;
            }
            else
            {
                // Example: on at 480000 and off at 479000 give PulseY = 479500.
                this.PulseY = (onPulse + offPulse) / 2;
                this.TeachingYEnableB = true;
            }

            stepPulse = (onPulse + offPulse) / 2;

            DeviceManager.DeviceUtility.SetSafeMode(0);

            return result;
        }

        /// <summary>
        /// Yステージセンサーステート確認
        /// </summary>
        /// <param name="pulse"></param>
        /// <returns></returns>
        private int checkYSensorState(int pulse)
        {
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.Y, pulse);
            return this.DeviceManager.DeviceStage.GetSensor((int)IStage_DeviceCH.Y, 1);
        }

        /// <summary>
        /// OXS用 ビットサーチ
        /// </summary>
        /// <returns></returns>
        private MotorResult findATConfigBitPulse()
        {
            // Attachment bit search used when the CQ1 flag is set. With Z at VIEW it samples 101
            // positions 1000 pulses apart across a fixed centre ±50000 on one axis, then centres
            // that axis and scans the other. A sensor reading of 0 counts as detection: the first
            // 0 is the on edge and the first 1 after it is the off edge. Y is tried first; without
            // a Y pair, X is scanned at the nominal Y and Y is rescanned at the X midpoint.
            var result = MotorResult.OK;

            int posX = 1196500;
            int posY = 657500;
            int onPulseX = 0;
            int onPulseY = 0;
            int offPulseX = 0;
            int offPulseY = 0;
            var sensorStateBeforeX = 0;
            var sensorStateBeforeY = 0;

            var stepPulseX = 1000;
            var stepPulseY = 1000;
            var subLoop = 50;
            int i;
            int sensorState;


            this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.VIEW);
            // Backs off 50 steps so the samples for i = 0 to 100 span the centre minus 50000 to
            // the centre plus 50000.
            posY = posY - (stepPulseY * subLoop);
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

            //(4)Sensor座標Y取得 stepパルスで離れていたら取得しない。
            for (i = 0; i <= subLoop * 2; i++)
            {
                // The first iteration samples the start position itself; later ones advance one
                // step each.
                posY = posY + (i == 0 ? 0 : stepPulseY);
                sensorState = this.checkATSensorWithMovingY(posY);

                //変化が無い場合⇒次へ
                if (sensorState == 0 && sensorStateBeforeY != 1)
                {
                    onPulseY = posY;
                    sensorStateBeforeY = 1;
                }
                else if (sensorState == 1 && sensorStateBeforeY == 1)
                {
                    offPulseY = posY;
                    break;
                }
            }

            // A break leaves i at 100 or less and a full run leaves i at 101, so this tests
            // whether both Y edges were seen.
            if (i <= subLoop * 2)
            {
                // Example: Y on at 655000 and first non-detect at 661000 put the Y centre at
                // 658000 for the X scan.
                posY = (onPulseY + offPulseY) / 2;

                // sensorStateBeforeX is still 0 here, so the X scan starts with no edge recorded.
                posX = posX - (stepPulseX * subLoop);
                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                //(4)Sensor座標X取得 stepパルスで離れていたら取得しない。
                onPulseX = 0;
                offPulseX = 0;
                for (i = 0; i <= subLoop * 2; i++)
                {
                    posX = posX + (i == 0 ? 0 : stepPulseX);
                    sensorState = this.checkATSensorWithMovingX(posX);

                    //変化が無い場合⇒次へ
                    if (sensorState == 0 && sensorStateBeforeX != 1)
                    {
                        onPulseX = posX;
                        sensorStateBeforeX = 1;
                    }
                    else if (sensorState == 1 && sensorStateBeforeX == 1)
                    {
                        offPulseX = posX;
                        break;
                    }
                }

                if (i <= subLoop * 2)
                {
                    this.PulseXOfbitPos = (onPulseX + offPulseX) / 2;
                    // The Y value is the midpoint computed before the X scan.
                    this.PulseYOfbitPos = posY;

                    result = MotorResult.OK;
                    this.TeachingXYEnableB = true;

                    // Moves to the found centre with the two-axis SetMove.
                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, this.PulseXOfbitPos, this.PulseYOfbitPos);
                }
                else
                {
                    this.PulseXOfbitPos = -1;
                    this.PulseYOfbitPos = -1;

                    result = MotorResult.NG;
                    this.TeachingXYEnableB = false;
                }
            }
            else
            {
                // Y gave no complete pair, so X is scanned at the nominal centre Y instead.
                posY = 657500;
                posX = posX - (stepPulseX * subLoop);

                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);
                onPulseX = 0;
                offPulseX = 0;

                for (i = 0; i <= subLoop * 2; i++)
                {
                    posX = posX + (i == 0 ? 0 : stepPulseX);
                    sensorState = this.checkATSensorWithMovingX(posX);

                    if (sensorState == 0 && sensorStateBeforeX != 1)
                    {
                        onPulseX = posX;
                        sensorStateBeforeX = 1;
                    }
                    else if (sensorState == 1 && sensorStateBeforeX == 1)
                    {
                        offPulseX = posX;
                        break;
                    }
                }

                if (i <= subLoop * 2)
                {
                    posY = 657500;
                    posY = posY - (stepPulseY * subLoop);
                    posX = (onPulseX + offPulseX) / 2;

                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                    onPulseY = 0;
                    offPulseY = 0;
                    // Reset because the first Y scan may have left this at 1 after seeing an on
                    // edge without an off edge.
                    sensorStateBeforeY = 0;
                    for (i = 0; i <= subLoop * 2; i++)
                    {
                        posY = posY + (i == 0 ? 0 : stepPulseY);
                        sensorState = this.checkATSensorWithMovingY(posY);


                        //変化が無い場合⇒次へ
                        if (sensorState == 0 && sensorStateBeforeY != 1)
                        {
                            onPulseY = posY;
                            sensorStateBeforeY = 1;
                        }
                        else if (sensorState == 1 && sensorStateBeforeY == 1)
                        {
                            offPulseY = posY;
                            break;
                        }
                    }

                    // Same success test for the second Y scan.
                    if (i <= subLoop * 2)
                    {
                        this.PulseXOfbitPos = posX;
                        this.PulseYOfbitPos = (onPulseY + offPulseY) / 2;

                        result = MotorResult.OK;
                        this.TeachingXYEnableB = true;

                        // This path positions each axis with its own channel call rather than the
                        // two-axis overload used in the other success path.
                        this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.X, this.PulseXOfbitPos);
                        this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.Y, this.PulseYOfbitPos);

                    }
                    else
                    {
                        this.PulseXOfbitPos = -1;
                        this.PulseYOfbitPos = -1;

                        result = MotorResult.NG;
                        this.TeachingXYEnableB = false;
                    }
                }
                else
                {
                    this.PulseXOfbitPos = -1;
                    this.PulseYOfbitPos = -1;

                    result = MotorResult.NG;
                    this.TeachingXYEnableB = false;
                }

            }
            return result;
        }

        /// <summary>
        /// XステージAT⇒センサーステート確認
        /// </summary>
        /// <param name="pulse"></param>
        /// <returns></returns>
        private int checkATSensorWithMovingX(int pulse)
        {
            // Moves one stage channel and returns the attachment sensor reading, which takes no
            // channel argument.
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.X, pulse);
            return this.DeviceManager.DeviceAttachment.GetSensor();
        }

        /// <summary>
        /// YステージAT⇒センサーステート確認
        /// </summary>
        /// <param name="pulse"></param>
        /// <returns></returns>
        private int checkATSensorWithMovingY(int pulse)
        {
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceCH.Y, pulse);
            return this.DeviceManager.DeviceAttachment.GetSensor();
        }

        /// <summary>
        /// Attachment bit search used on SS2000 machines. It follows the same Y-then-X plan as
        /// findATConfigBitPulse around a different fixed centre, but the edge detection is done by
        /// SearchBitPosPulse. There the off edge is the last detecting position. The result is OK
        /// only if both axes produce an off edge.
        /// </summary>
        private MotorResult FindAttachmentBitPulse()
        {
            var centerX = 468000;
            var centerY = 685000;
            var pulseStep = 1000;
            var searchStop = 50;

            // Shared result step. SearchBitPosPulse sets OffPulse only after OnPulse, so reading
            // OnPulse.Value once both OffPulse values exist cannot hit a null. On success the
            // stage is moved to the found centre.
            Func<(int? OnPulse, int? OffPulse), (int? OnPulse, int? OffPulse), MotorResult> resultHandle = (resultPulseX, resultPulseY) =>
            {
                if (resultPulseX.OffPulse.HasValue && resultPulseY.OffPulse.HasValue)
                {
                    this.PulseXOfbitPos = (resultPulseX.OnPulse.Value + resultPulseX.OffPulse.Value) / 2;
                    this.PulseYOfbitPos = (resultPulseY.OnPulse.Value + resultPulseY.OffPulse.Value) / 2;
                    this.TeachingXYEnableB = true;

                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, this.PulseXOfbitPos, this.PulseYOfbitPos);

                    return MotorResult.OK;
                }
                else
                {
                    this.PulseXOfbitPos = -1;
                    this.PulseYOfbitPos = -1;
                    this.TeachingXYEnableB = false;

                    return MotorResult.NG;
                }
            };

            this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.VIEW);

            // Example: 685000 − 1000 × 50 = 635000, and the 101-sample scan ends at 735000.
            int posY = centerY - pulseStep * searchStop;
            var posX = centerX;
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);
            var (onPulseY, offPulseY) = SearchBitPosPulse(IStage_DeviceCH.Y, posY, pulseStep, searchStop * 2);

            if (offPulseY.HasValue)
            {
                // Example: on at 684000 and off at 690000 give a Y centre of 687000 for the X
                // scan.
                posY = (onPulseY.Value + offPulseY.Value) / 2;
                posX = centerX - pulseStep * searchStop;

                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                var (onPulseX, offPulseX) = SearchBitPosPulse(IStage_DeviceCH.X, posX, pulseStep, searchStop * 2);

                return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
            }
            else
            {
                // Fallback: scan X at the nominal centre Y, then scan Y at the X midpoint.
                posY = centerY;
                posX = centerX - pulseStep * searchStop;

                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);
                var (onPulseX, offPulseX) = SearchBitPosPulse(IStage_DeviceCH.X, posX, pulseStep, searchStop * 2);

                if (offPulseX.HasValue)
                {
                    posY = centerY - pulseStep * searchStop;
                    posX = (onPulseX.Value + offPulseX.Value) / 2;

                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                    (onPulseY, offPulseY) = SearchBitPosPulse(IStage_DeviceCH.Y, posY, pulseStep, searchStop * 2);

                    return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
                }
                else
                {
                    // Neither axis produced an off edge, so offPulseX has no value and
                    // resultHandle reports NG.
                    return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
                }
            }
        }

        /// <summary>
        /// Attachment bit search used when the machine is neither SS2000 nor CQ1. Its centre is the
        /// stored slot 4 values, read with GetMotorPosPulse(1, 4) and (2, 4), plus a fixed offset
        /// converted to pulses. The step size follows the resolution ratio and both scan directions
        /// follow the direction signs.
        /// </summary>
        private MotorResult findAttachmentBitPulseForCQ()
        {
            //AT上の白フィルム座標
            var centerX = 10150;
            var centerY = 44750;

            // Example with resolution 0.1 and sign +1: 10150 / 0.1 = 101500 pulses are added to
            // the stored slot value, and the whole sum is truncated to int once.
            var searchCenterX = (int)((decimal)this.DeviceManager.DeviceUtility.GetMotorPosPulse(1, 4) + (decimal)centerX / this.xyStageResolution * stageX_Direction);
            var searchCenterY = (int)((decimal)this.DeviceManager.DeviceUtility.GetMotorPosPulse(2, 4) + (decimal)centerY / this.xyStageResolution * stageY_Direction);
            // Example: a ratio of 0.5 gives a 500-pulse step, a ratio of 1 keeps 1000.
            var pulseStep = (int)(1000m * this.xyStageResolutionRatio);
            var searchStop = 50;

            Func<(int? OnPulse, int? OffPulse), (int? OnPulse, int? OffPulse), MotorResult> resultHandle = (resultPulseX, resultPulseY) =>
            {
                if (resultPulseX.OffPulse.HasValue && resultPulseY.OffPulse.HasValue)
                {
                    this.PulseXOfbitPos = (resultPulseX.OnPulse.Value + resultPulseX.OffPulse.Value) / 2;
                    this.PulseYOfbitPos = (resultPulseY.OnPulse.Value + resultPulseY.OffPulse.Value) / 2;
                    this.TeachingXYEnableB = true;

                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, this.PulseXOfbitPos, this.PulseYOfbitPos);

                    return MotorResult.OK;
                }
                else
                {
                    this.PulseXOfbitPos = -1;
                    this.PulseYOfbitPos = -1;
                    this.TeachingXYEnableB = false;

                    return MotorResult.NG;
                }
            };

            this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.VIEW);

            //(3)センサーが反応する座標を検索
            int posY = searchCenterY - pulseStep * searchStop * this.stageY_Direction;
            var posX = searchCenterX;
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);
            // Y starts 50 steps behind the centre and steps by pulseStep times the Y sign, so with
            // sign −1 the scan starts above the centre and runs downward.
            var (onPulseY, offPulseY) = SearchBitPosPulse(IStage_DeviceCH.Y, posY, pulseStep * this.stageY_Direction, searchStop * 2);

            if (offPulseY.HasValue)
            {
                posY = (onPulseY.Value + offPulseY.Value) / 2;
                posX = searchCenterX + pulseStep * searchStop * this.stageX_Direction;

                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                // X starts 50 steps on the positive side (times the X sign) and steps the other
                // way, so with sign +1 it runs from the centre plus 50 steps down to the centre
                // minus 50 steps.
                var (onPulseX, offPulseX) = SearchBitPosPulse(IStage_DeviceCH.X, posX, pulseStep * -1 * this.stageX_Direction, searchStop * 2);

                return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
            }
            else
            {
                posY = searchCenterY;
                posX = searchCenterX + pulseStep * searchStop * this.stageX_Direction;

                this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);
                var (onPulseX, offPulseX) = SearchBitPosPulse(IStage_DeviceCH.X, posX, pulseStep * -1 * this.stageX_Direction, searchStop * 2);

                if (offPulseX.HasValue)
                {
                    posY = searchCenterY - pulseStep * searchStop * this.stageY_Direction;
                    posX = (onPulseX.Value + offPulseX.Value) / 2;

                    this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, posX, posY);

                    (onPulseY, offPulseY) = SearchBitPosPulse(IStage_DeviceCH.Y, posY, pulseStep * this.stageY_Direction, searchStop * 2);

                    return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
                }
                else
                {
                    return resultHandle((onPulseX, offPulseX), (onPulseY, offPulseY));
                }
            }
        }

        /// <summary>
        /// Samples loopCount + 1 positions on one channel, starting at searchAbsPulse and adding
        /// stepPulse each time; stepPulse may be negative. An attachment sensor reading of 0 counts
        /// as detection. Returns the first detecting position and the last detecting position
        /// before the first non-detect. OffPulse stays null if detection never starts or never
        /// stops within range.
        /// </summary>
        private (int? OnPulse, int? OffPulse) SearchBitPosPulse(IStage_DeviceCH deviceCh, int searchAbsPulse, int stepPulse, int loopCount)
        {
            int? onPulse = null;
            int? offPulse = null;

            bool isOnDetect = false;

            for (int i = 0; i <= loopCount; i++)
            {
                this.DeviceManager.DeviceStage.SetMove((int)deviceCh, searchAbsPulse);
                // Each sample moves first and then reads, so the reading belongs to
                // searchAbsPulse.
                bool isSensorDetect = this.DeviceManager.DeviceAttachment.GetSensor() == 0;

                if (isSensorDetect && isOnDetect == false)
                {
                    onPulse = searchAbsPulse;
                    isOnDetect = true;
                }

                //終了条件
                else if ((isSensorDetect == false) && isOnDetect == true)
                {
                    // Subtracting one step gives the last detecting position: detection from
                    // 684000 to 690000 with step 1000 first fails at 691000 and reports 690000.
                    offPulse = searchAbsPulse - stepPulse;
                    break;
                }

                // If detection is still on at the final sample, the result has OnPulse set and
                // OffPulse null.
                searchAbsPulse = searchAbsPulse + stepPulse;
            }

            return (onPulse, offPulse);
        }

        /// <summary>
        /// OXS用 ビット設定
        /// </summary>
        private void teachATBitPosition()
        {
            // Writes slots 3 to 10 from the CQ1 search result, with the X value under first
            // argument 1 and the Y value under 2. Slots 4 to 10 share one X offset, and slots 5 to
            // 10 have Y offsets 60000 apart, from −407500 to −107500. No SaveMemory call here.
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 3, this.pulseXOfbitPos - 183000);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 3, this.pulseYOfbitPos - 400000);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 4, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 4, this.pulseYOfbitPos - 57500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 5, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 5, this.pulseYOfbitPos - 407500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 6, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 6, this.pulseYOfbitPos - 347500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 7, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 7, this.pulseYOfbitPos - 287500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 8, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 8, this.pulseYOfbitPos - 227500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 9, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 9, this.pulseYOfbitPos - 167500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 10, this.pulseXOfbitPos - 106500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 10, this.pulseYOfbitPos - 107500);


        }

        /// <summary>
        /// ビット設定
        /// </summary>
        private void TeachBitPosition()
        {
            // SS2000 variant: slots 4 to 10 all use X + 111500. Y offsets are −434500 for slot 4
            // and −394500 for slot 5, then rise by 60000 per slot to −94500 at slot 10.
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 4, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 4, this.pulseYOfbitPos - 434500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 5, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 5, this.pulseYOfbitPos - 394500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 6, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 6, this.pulseYOfbitPos - 334500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 7, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 7, this.pulseYOfbitPos - 274500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 8, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 8, this.pulseYOfbitPos - 214500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 9, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 9, this.pulseYOfbitPos - 154500);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 10, this.pulseXOfbitPos + 111500);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 10, this.pulseYOfbitPos - 94500);


        }

        /// <summary>
        /// Subtracts the same offsets findAttachmentBitPulseForCQ added, so a bit found exactly at
        /// the search centre writes back the previous slot 4 values, apart from truncation.
        /// </summary>
        private void teachBitPositionforCQ()
        {
            var posListXmm = 10150;
            var posListYmm = 44750;
            // int divided by decimal is decimal division, then truncated: with resolution 0.1,
            // diffX = 101500 and diffY = 447500.
            int diffX = (int)(posListXmm / this.xyStageResolution);
            int diffY = (int)(posListYmm / this.xyStageResolution);

            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 4, this.pulseXOfbitPos - diffX * this.stageX_Direction);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 4, this.pulseYOfbitPos - diffY * this.stageY_Direction);
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, 5, this.pulseXOfbitPos - diffX * this.stageX_Direction);
            // Slot 5 sits 20000 pulses, times the Y sign, from slot 4.
            this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, 5, this.pulseYOfbitPos - (diffY - 20000) * this.stageY_Direction);
            for (int i = 1; i < 6; i++)
            {
                this.DeviceManager.DeviceUtility.SetMotorPosPulse(1, i + 5, this.pulseXOfbitPos - diffX * this.stageX_Direction);
                // Slots 6 to 10 follow at 30000-pulse intervals: with diffY 447500 and sign +1 the
                // subtracted amounts are 397500, 367500, 337500, 307500 and 277500.
                this.DeviceManager.DeviceUtility.SetMotorPosPulse(2, i + 5, this.pulseYOfbitPos - (diffY - (20000 + 30000 * i)) * this.stageY_Direction);
            }
        }

        #region AT...
        /// <summary>
        /// X軸ステージたわみ量取得
        /// </summary>
        /// <returns></returns>
        private MotorResult GetXYStageFlatness()
        {
            // Loads AF parameters for the lens currently in place, measures Z at the three points
            // in order, then derives the slope figures. Returns OK in every case; failures surface
            // only as exceptions, which the GetStageFlatness command catches.
            var result = MotorResult.OK;

            // Must run before the measurements so each AF run uses the current lens's parameters.
            this.SetParameterForAF();
            this.ZLeftUpperTB = this.GetAfResult(this.pulseB2[0], this.pulseB2[1]);
            this.ZRightUpperTB = this.GetAfResult(this.pulseB11[0], this.pulseB11[1]);
            this.ZLowerLeftTB = this.GetAfResult(this.pulseG2[0], this.pulseG2[1]);
            this.CalcFlatness();

            return result;
        }

        /// <summary>
        /// AFパラメータ一時設定
        /// </summary>
        private void SetParameterForAF()
        {
            // Looks up the objective type at the current revolver position, finds the first lens
            // whose BitValue equals it, and writes that lens's AF parameters into DeviceAF.
            int initialPos = 0;
            int SensitivityType = 1;
            int gain = 0;   // 未使用だが、 設定時に必要なので設定しておく


            // 対物レンズ、感度パラメータ別のAF実行パラメータを取得

            // 対物レンズ情報取得
            initialPos = this.DeviceManager.DeviceMSRevolver.GetPos();
            int objType = (int)this.ExtendedDeviceManager.DeviceMSRevolverExtended.GetObjType(initialPos);
            int lensIndex = 0;
            // If no lens matches, or the list is empty, lensIndex ends equal to Count and the
            // indexer below throws ArgumentOutOfRangeException; under GetStageFlatness that is
            // reported as NG.
            for (lensIndex = 0; lensIndex < this.ObjectiveLenses.Count; lensIndex++)
            {
                if (this.ObjectiveLenses[lensIndex].BitValue == objType)
                {
                    break;
                }
            }
            // AF parameters for this lens: the sensitivity type 1 is the single-peak set, no bottom
            // detection and no container.
            var lens = this.ObjectiveLenses[lensIndex];

            // AFパラメータ取得
            var param = this.EquipmentProvider.GetAutoFocusParameterOfLens(
                lens: lens,
                peakNum: SensitivityType,
                isLongRange: lens.IsLongLens,
                isBottomDetect: false,
                sampleContainer: null);

            this.DeviceManager.DeviceAF.AFGain = gain;
            this.DeviceManager.DeviceAF.RECTHRESH = param.RECTHRESH;
            this.DeviceManager.DeviceAF.AVRGNUM1 = param.AVRGNUM1;
            this.DeviceManager.DeviceAF.AVRGNUM2 = param.AVRGNUM2;
            this.DeviceManager.DeviceAF.CGRANGE = param.CGRANGE;
            this.DeviceManager.DeviceAF.OBSOFFSET = param.OBSOFFSET;
            // RECINTERVAL is read with .Value, so a parameter set without it throws
            // InvalidOperationException.
            this.DeviceManager.DeviceAF.RECINTERVAL = param.RECINTERVAL.Value;
            this.DeviceManager.DeviceAF.PEAKNUM = param.PEAKNUM;
            this.DeviceManager.DeviceAF.RECLEN = param.RECLEN;
        }

        /// <summary>
        /// AF実行値取得
        /// </summary>
        /// <param name="xPulse"></param>
        /// <param name="yPulse"></param>
        /// <returns></returns>
        private int GetAfResult(int xPulse, int yPulse)
        {
            // Each measurement moves both stage axes, switches the AF laser and shutter on, runs
            // the AF search, then switches them off and returns Z to the start pulse before
            // reading the result.
            this.DeviceManager.DeviceStage.SetMove((int)IStage_DeviceIndex.X, xPulse, yPulse);

            this.DeviceManager.DeviceAF.IsAFLDLaserPowerON = true;
            this.DeviceManager.DeviceAF.SHUTTER = 1;
            this.DeviceManager.DeviceZMotor.SetMove(this.AfStartingPos_pulse);          // スレッシュホールドを超えるようにZステージを上に移動させておく
            // Short pause after the Z move before the speed change and AF start.
            System.Threading.Thread.Sleep(20);
            this.DeviceManager.DeviceZMotor.SetSpeed(2);
            // The search runs at Z speed 2 up to the MotorSetting top limit; speed 3 is set
            // afterwards for the return move.
            this.DeviceManager.DeviceAF.AF_ExecMode2(this.afSearchTopLimit_pulse);

            this.DeviceManager.DeviceAF.IsAFLDLaserPowerON = false;
            this.DeviceManager.DeviceAF.SHUTTER = 0;
            this.DeviceManager.DeviceZMotor.SetSpeed(3);
            this.DeviceManager.DeviceZMotor.SetMove(this.AfStartingPos_pulse);

            // Read last, after the laser, shutter and Z have been reset.
            return this.DeviceManager.DeviceAF.GetAFResult_pulse();
        }

        /// <summary>
        /// たわみ計算
        /// </summary>
        private void CalcFlatness()
        {
            // Turns Z differences between measurement points into a slope per 2000 pulses: X uses
            // B2 minus B11 over their x gap, Y uses G2 minus B2 over their y gap. Absolute values
            // at or below 1 are OK. A zero gap or zero difference leaves that distortion at 0,
            // which reports OK.
            int moveDistance = 0;
            int diff = 0;
            double horizontalDistortion = 0;
            double verticalDistortion = 0;

            //B2⇔B11
            moveDistance = this.pulseB2[0] - this.pulseB11[0];
            diff = this.ZLeftUpperTB - this.ZRightUpperTB;

            if (moveDistance == 0)
            {
                this.XDegreeTB = 0;
            }
            else if (diff == 0)
            {
                this.XDegreeTB = 0;
            }
            else
            {
                // Example with the default points: gap 244700 − 1054700 = −810000; a Z difference
                // of 405 gives 405 × 2000 / −810000 = −1.0, stored as 1.0 and reported OK.
                horizontalDistortion = (((double)diff * 2000) / (double)moveDistance);
            }

            //B2⇔G2
            moveDistance = this.pulseG2[1] - this.pulseB2[1];
            diff = this.ZLowerLeftTB - this.ZLeftUpperTB;

            if (moveDistance == 0)
            {
                this.XDegreeTB = 0;
            }
            else if (diff == 0)
            {
                this.XDegreeTB = 0;
            }
            else
            {
                // Example with the default points: gap 223600 − 673600 = −450000; a Z difference
                // of 300 gives −1.333…, stored as 1.333… and reported NG.
                verticalDistortion = (((double)diff * 2000) / (double)moveDistance);
            }

            // The sign is dropped, so only the size of the slope is kept, not its direction.
            this.XDegreeTB = horizontalDistortion < 0 ? -1 * horizontalDistortion : horizontalDistortion;
            this.YDegreeTB = verticalDistortion < 0 ? -1 * verticalDistortion : verticalDistortion;

            // The limit is inclusive: exactly 1 is OK.
            if (this.xDegreeTB <= 1)
            {
                this.XResultSTDegTB = "OK";
            }
            else
            {
                this.XResultSTDegTB = "NG";
            }
            if (this.YDegreeTB <= 1)
            {
                this.YResultSTDegTB = "OK";
            }
            else
            {
                this.YResultSTDegTB = "NG";
            }
        }

        #endregion
        #endregion

        #region Command

        /// <summary>
        /// [X軸ティーチング処理]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _FindXPosSensorCenter;
        public System.Windows.Input.ICommand FindXPosSensorCenter
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _FindXPosSensorCenter ??
                    (_FindXPosSensorCenter = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        async () =>
                        {
                            // The menu is locked and StartEnableB cleared before the task starts,
                            // and both are released after it ends.
                            EngineeringToolViewModel.Current.LockMenuItem();

                            this.StartEnableB = false;

                            this.XResultTeachingTB = "Finding...";

                            // The scan runs on a thread-pool thread; properties it sets are
                            // announced through the dispatcher by OnPropertyChanged.
                            var task = System.Threading.Tasks.Task.Run(() =>
                            {
                                return this.findXPosSCenter();
                            });

                            // When the command is invoked from the UI thread, the code after the
                            // await resumes there, so the result text is raised directly.
                            var result = await task;
                            if (result == MotorResult.OK)
                            {
                                this.XResultTeachingTB = "OK";
                            }
                            else if (result == MotorResult.NG)
                            {
                                this.XResultTeachingTB = "NG";
                            }


                            this.StartEnableB = true;

                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                        ,
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [システムメモリ保存]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _SysSavemem;
        public System.Windows.Input.ICommand SysSavemem
        {
            get
            {
                return _SysSavemem ??
                    (_SysSavemem = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Flushes slot values previously written; TeachPosX, TeachPosY and
                            // TeachATBitPos do not call it themselves.
                            this.DeviceManager.DeviceUtility.SaveMemory();
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [更新]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _UpdateXstageInfo;
        public System.Windows.Input.ICommand UpdateXstageInfo
        {
            get
            {
                return _UpdateXstageInfo ??
                    (_UpdateXstageInfo = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Runs synchronously on the calling thread: CurrentPosX gets the
                            // GetPos result cast to int, CurrentPulseX the first element of the
                            // GetMove array.
                            this.CurrentPosX = (int)this.DeviceManager.DeviceStage.GetPos((int)IStage_DeviceCH.X);
                            this.CurrentPulseX = this.DeviceManager.DeviceStage.GetMove((int)IStage_DeviceCH.X)[0];
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [移動情報登録]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _TeachPosX;
        public System.Windows.Input.ICommand TeachPosX
        {
            get
            {
                return _TeachPosX ??
                    (_TeachPosX = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Writes the current PulseX, including −1 after a failed scan, into
                            // slot PosX on the X channel.
                            this.DeviceManager.DeviceUtility.SetMotorPosPulse((int)IStage_DeviceCH.X, this.PosX, this.PulseX);
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [Y軸ティーチング処理]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _FindYPosSensorCenter;
        public System.Windows.Input.ICommand FindYPosSensorCenter
        {
            get
            {
                return _FindYPosSensorCenter ??
                    (_FindYPosSensorCenter = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        async () =>
                        {
                            EngineeringToolViewModel.Current.LockMenuItem();

                            this.StartEnableB = false;

                            this.YResultTeachingTB = "Finding...";

                            var task = System.Threading.Tasks.Task.Run(() =>
                            {
                                return this.findYPosSCenter();
                            });

                            var result = await task;
                            if (result == MotorResult.OK)
                            {
                                this.YResultTeachingTB = "OK";
                            }
                            else if (result == MotorResult.NG)
                            {
                                this.YResultTeachingTB = "NG";
                            }

                            this.StartEnableB = true;

                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                        ,
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [更新]コマンド
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _UpdateYstageInfo;
        public System.Windows.Input.ICommand UpdateYstageInfo
        {
            get
            {
                return _UpdateYstageInfo ??
                    (_UpdateYstageInfo = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            this.CurrentPosY = (int)this.DeviceManager.DeviceStage.GetPos((int)IStage_DeviceCH.Y);
                            this.CurrentPulseY = this.DeviceManager.DeviceStage.GetMove((int)IStage_DeviceCH.Y)[0];
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [移動情報登録]コマンド
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _TeachPosY;
        public System.Windows.Input.ICommand TeachPosY
        {
            get
            {
                return _TeachPosY ??
                    (_TeachPosY = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Y counterpart: writes PulseY into slot PosY on the Y channel.
                            this.DeviceManager.DeviceUtility.SetMotorPosPulse((int)IStage_DeviceCH.Y, this.PosY, this.PulseY);
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [IN/OUTティーチング]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _DoConfigureBitPos;
        public System.Windows.Input.ICommand DoConfigureBitPos
        {
            get
            {
                return _DoConfigureBitPos ??
                    (_DoConfigureBitPos = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        async () =>
                        {
                            EngineeringToolViewModel.Current.LockMenuItem();

                            this.StartEnableB = false;

                            this.ResultGetBitPosPulseTB = "Finding...";

                            var task = System.Threading.Tasks.Task.Run(() =>
                            {
                                // SS2000 is checked first and uses FindAttachmentBitPulse; CQ1
                                // uses findATConfigBitPulse; any other machine uses
                                // findAttachmentBitPulseForCQ.
                                if (isSS2k)
                                {
                                    return this.FindAttachmentBitPulse();
                                }
                                if (isCQ1)
                                {
                                    return this.findATConfigBitPulse();
                                }
                                else
                                {
                                    return this.findAttachmentBitPulseForCQ();
                                }
                            });

                            var result = await task;
                            if (result == MotorResult.OK)
                            {
                                this.ResultGetBitPosPulseTB = "OK";
                            }
                            else if (result == MotorResult.NG)
                            {
                                this.ResultGetBitPosPulseTB = "NG";
                            }


                            this.StartEnableB = true;

                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                        ,
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [位置情報登録]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _TeachATBitPos;
        public System.Windows.Input.ICommand TeachATBitPos
        {
            get
            {
                return _TeachATBitPos ??
                    (_TeachATBitPos = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Same three-way choice as DoConfigureBitPos, so on a given machine
                            // the teach routine matches the search that filled PulseXOfbitPos and
                            // PulseYOfbitPos.
                            if (isSS2k)
                            {
                                this.TeachBitPosition();
                            }
                            else if (isCQ1)
                            {
                                this.teachATBitPosition();
                            }
                            else
                            {
                                this.teachBitPositionforCQ();
                            }
                        },
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [ドアオープン処理]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _OpenDoor;
        public System.Windows.Input.ICommand OpenDoor
        {
            get
            {
                return _OpenDoor ??
                    (_OpenDoor = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        async () =>
                        {
                            EngineeringToolViewModel.Current.LockMenuItem();

                            this.StartEnableB = false;



                            var task = System.Threading.Tasks.Task.Run(() =>
                            {
                                return this.doorOpen();
                            });

                            // The MotorResult from doorOpen is not used.
                            await task;

                            this.StartEnableB = true;

                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                        ,
                        () =>
                        {
                            return true;
                        }));
            }
        }

        /// <summary>
        /// [たわみ計測開始]処理
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand getStageFlatness;
        public System.Windows.Input.ICommand GetStageFlatness
        {
            get
            {
                return getStageFlatness ??
                    (getStageFlatness = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        async () =>
                        {
                            EngineeringToolViewModel.Current.LockMenuItem();

                            this.StartEnableB = false;

                            var task = System.Threading.Tasks.Task.Run(() =>
                            {
                                return this.GetXYStageFlatness();
                            });

                            // The catch turns any exception from the measurement into NG for both
                            // axes and lets the unlock steps below run.
                            try
                            {
                                await task;
                            }
                            catch (Exception)
                            {
                                this.XResultSTDegTB = "NG";
                                this.YResultSTDegTB = "NG";
                            }

                            this.StartEnableB = true;

                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                        ,
                        () =>
                        {
                            return true;
                        }));
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand setPulseCommand;
        public System.Windows.Input.ICommand SetPulseCommand
        {
            get
            {
                if (this.setPulseCommand == null)
                {
                    // Writes the detected revolver pulses of the selected lenses into slots under
                    // first argument 4, then calls SaveMemory once after the loop if at least one
                    // was written.
                    this.setPulseCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            var isWriteMemory = false;

                            for (var i = 0; i < isTargetLenss.Count; i++)
                            {
                                // Lenses with a 0 result are skipped, so an undetected lens keeps
                                // its previously stored value.
                                if (isTargetLenss[i] && this.LensPulse[i] != 0)
                                {
                                    var indexCh = (int)IMSRevolver_DeviceIndex.LENS1;
                                    var absPos = this.LensPulse[i];
                                    // Slot = lens index + LENS1 + 1, the same numbering
                                    // DetectTeachingPosCommand passes to the revolver's SetPos.
                                    this.DeviceManager.DeviceUtility.SetMotorPosPulse(4, i + indexCh + 1, absPos);
                                    isWriteMemory = true;
                                }
                            }

                            if (isWriteMemory)
                            {
                                this.DeviceManager.DeviceUtility.SaveMemory();
                            }
                        },
                        () =>
                        {
                            return true;
                        });
                }

                return this.setPulseCommand;
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand detectTeachingPosCommand;
        public System.Windows.Input.ICommand DetectTeachingPosCommand
        {
            get
            {
                if (this.detectTeachingPosCommand == null)
                {
                    this.detectTeachingPosCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            // Runs synchronously inside Execute, one lens after another, with no
                            // Task.Run.
                            for (var i = 0; i < isTargetLenss.Count; i++)
                            {
                                if (isTargetLenss[i])
                                {
                                    // Z is sent to VIEW before each revolver move.
                                    this.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.VIEW);
                                    this.ExtendedDeviceManager.DeviceMSRevolverExtended.SetPos(i + (int)IMSRevolver_DeviceIndex.LENS1 + 1);

                                    var currentPos = this.ExtendedDeviceManager.DeviceMSRevolverExtended.GetMove();
                                    // Steps the revolver 2063 pulses back from the pulse GetMove
                                    // reported, and searchStartPos records that starting pulse for
                                    // the forward scan.
                                    this.ExtendedDeviceManager.DeviceMSRevolverExtended.SetMovePlus(-2063);
                                    var searchStartPos = currentPos - 2063;

                                    int sensorOffPos = int.MaxValue;
                                    int sensorOnPos = 0;
                                    this.DetectTeachingPosition(out sensorOffPos, out sensorOnPos, searchStartPos);
                                    this.UpdateLensPulse(i, sensorOffPos, sensorOnPos, searchStartPos);

                                }
                            }
                        },
                        () =>
                        {
                            return true;
                        });
                }

                return this.detectTeachingPosCommand;
            }
        }

        /// <summary>
        /// Steps the revolver forward one pulse at a time, up to SearchWidth times, reading the
        /// revolver digital sensor after each step. The first position reading 0 becomes
        /// sensorOffPos and the first following 1 becomes sensorOnPos. Positions are searchStartPos
        /// plus the steps taken so far.
        /// </summary>
        private void DetectTeachingPosition(out int sensorOffPos, out int sensorOnPos, int searchStartPos)
        {
            sensorOffPos = int.MaxValue;
            sensorOnPos = 0;
            for (var i = 0; i < this.SearchWidth; i++)
            {
                this.ExtendedDeviceManager.DeviceMSRevolverExtended.SetMovePlus(1);
                var sensorState = (int)this.ExtendedDeviceManager.DeviceSystemUtility.GetDigitalSensorState(DigitalSensor.Revolver);

                if (sensorState == 0)
                {
                    if (sensorOffPos == int.MaxValue)
                    {
                        // i + 1 because the step has already been made when the sensor is read.
                        sensorOffPos = searchStartPos + (i + 1);
                    }

                }
                else if (sensorState == 1)
                {
                    // A 1 before any 0 is ignored, so an on edge counts only after the sensor has
                    // gone off.
                    if (sensorOffPos < int.MaxValue)
                    {
                        sensorOnPos = searchStartPos + (i + 1);
                        break;
                    }
                }
            }

            // An off reading on the very first step is moved back to searchStartPos itself.
            if (sensorOffPos == searchStartPos + 1)
            {
                sensorOffPos = searchStartPos;
            }
            // No on edge: set one past the last scanned position, e.g. start + 1876 with the
            // default width. With no off edge, sensorOffPos stays int.MaxValue.
            if (sensorOnPos == 0)
            {
                sensorOnPos = searchStartPos + this.SearchWidth + 1;
            }
        }

        /// <summary>
        /// Computes one lens's pulse from its off and on edges and replaces LensPulse with an
        /// updated copy; a result of 0 means the edges were not usable.
        /// </summary>
        private void UpdateLensPulse(int lensIndex, int sensorOffPos, int sensorOnPos, int searchStartPos)
        {
            var calcResults = new List<int>(this.LensPulse);
            var detectionPitch = 375;
            // Needs an off edge and a span below SearchWidth. A filled-in on edge still passes
            // when the off edge came later than the first step: off at start + 101 and on at start
            // + 1876 give a span of 1775.
            if (sensorOffPos != int.MaxValue && (sensorOnPos - sensorOffPos < this.SearchWidth))
            {
                var middlePos = (sensorOnPos - sensorOffPos) / 2 + sensorOffPos;

                var beforeResult = (middlePos - searchStartPos) / detectionPitch;
                // Example: start 10000, off 10500, on 11300 give middle 10900; (10900 − 10000) /
                // 375 = 2 by integer division; result 375 × (5 − 2) + 10900 = 12025. 375 × 5
                // equals the default SearchWidth of 1875.
                var result = detectionPitch * (5 - beforeResult) + middlePos;
                calcResults[lensIndex] = result;
            }
            else
            {
                calcResults[lensIndex] = 0;
            }

            this.LensPulse = calcResults;
        }
        #endregion Command

        #region notify
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns at once when nothing is subscribed. Setters called on a background thread, such
        /// as inside Task.Run, post the event to the application dispatcher with BeginInvoke and
        /// return without waiting; other threads raise it directly.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged == null)
            {
                return;
            }

            if (System.Threading.Thread.CurrentThread.IsBackground)
            {
                // PropertyChanged is checked again inside the posted action because handlers can
                // be removed before it runs.
                var action = new Action(() => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)));
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region IComPortChangable メンバー

        /// <summary>
        /// Reopens the remote device only when it is not already open, so a second call does
        /// nothing.
        /// </summary>
        public void Open()
        {
            // 接続済みだったら接続しない
            if (this.DeviceManager.RemoteDevice.IsOpened == true)
            {
                return;
            }

            this.DeviceManager.RemoteDevice.ReOpen();
        }

        /// <summary>
        /// Closes the remote device only when it is open, so a second call does nothing.
        /// </summary>
        public void Close()
        {
            // 閉じている場合は閉じない
            if (this.DeviceManager.RemoteDevice.IsOpened == false)
            {
                return;
            }

            this.DeviceManager.RemoteDevice.Close();
        }

        /// <summary>
        /// Builds a ComPortChecker around the remote device with GetSystemVersion as the probe call
        /// and returns its result.
        /// </summary>
        public bool CheckConnection()
        {
            var checker = new Devices.DevicesCommunication.ComPortChecker()
            {
                SerialDevice = this.DeviceManager.RemoteDevice,
                TryCommunication = () => { this.DeviceManager.DeviceUtility.GetSystemVersion(); }
            };

            return checker.CheckConnection();
        }

        #endregion


        public void AbortDevice()
        {
        }
    }
}
