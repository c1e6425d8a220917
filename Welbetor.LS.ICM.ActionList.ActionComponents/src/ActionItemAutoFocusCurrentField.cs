/*
 * Runs laser autofocus at the stage's current field and records the resulting focus origin. Exec
 * first asks IsAFExecEnabled whether a new measurement is needed. That check may reuse nearby
 * data, or move the stage inward when the field lies outside the well. AFExecCurrentField then
 * calls AFProcess, which picks a Z start and a search limit from stored reference data, runs the
 * device, and retries at XY offsets when the result fails or disagrees with the references. The
 * outcome goes to StageModel and ZPositionMotorWrap and is handed to the HasAutoFocusDone
 * callback, while static fields keep the last focused coordinate and time for every instance.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using System.Threading;
using Welbetor.LS.ICM.Devices.Util.LocalizeResource;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;


namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// An action-list step whose devices, models, settings and callbacks all arrive through
    /// properties; each one must be assigned before Exec reaches the path that uses it.
    /// </summary>
    public class ActionItemAutoFocusCurrentField : ActionItem
    {

        //デバイス内で誂えているモデルだが、アクションリスト内ではそのままの参照を扱う。なのでモデルの複数バージョンを雑に生存させるためのプロパティ。

        private StageModel stageModel;
        /// <summary>
        /// Holds the current field, the stage position and the stored AF data; every stage move in
        /// this class updates its position properties.
        /// </summary>
        public StageModel StageModel
        {
            set { stageModel = value; }
            get { return stageModel; }
        }

        /// <summary>
        /// Its CurrentObjectiveLens decides immersion handling, the magnification-based start
        /// offsets and the working distance used for the search limit.
        /// </summary>
        private MSRevolverModel msRevolverModel;
        public MSRevolverModel MSRevolverModel
        {
            set { msRevolverModel = value; }
            get { return msRevolverModel; }
        }

        /// <summary>
        /// Moved directly by StageMoveXYZ only when no extended device manager is set; AFProcess
        /// and the retries also pass it as the Z motor argument.
        /// </summary>
        private IZMotor deviceZMotor;
        public IZMotor DeviceZMotor
        {
            set { deviceZMotor = value; }
            get { return deviceZMotor; }
        }

        /// <summary>
        /// Runs the AF scan and supplies the peaks that AFExecCurrentFieldBase hands to the surface
        /// detection.
        /// </summary>
        private IAF deviceAF;
        public IAF DeviceAF
        {
            set { deviceAF = value; }
            get { return deviceAF; }
        }

        /// <summary>
        /// Receives every XY move from StageMoveBase, and from StageMoveXYZ when no extended device
        /// manager exists.
        /// </summary>
        private IStage deviceStage;
        public IStage DeviceStage
        {
            set { deviceStage = value; }
            get { return deviceStage; }
        }
        /// <summary>
        /// IsAutoFocusEnabled picks the AF-origin lookup in IsAFExecEnabledBase, IsUseAF gates the
        /// device run, and LaserAFType decides in AutoFocusVerification whether a result is
        /// cross-checked.
        /// </summary>
        public FocusSetting FocusSetting { set; get; }

        /// <summary>
        /// Supplies the selected sample container (well shape and size, thickness, detection type)
        /// and receives every processed AF result.
        /// </summary>
        private MeasurementContextViewModel measurementContextViewModel;
        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get { return measurementContextViewModel; }
            set { measurementContextViewModel = value; }
        }

        /// <summary>
        /// Provides the XY and Z motor resolutions used when the start position is derived from
        /// reference data.
        /// </summary>
        private EquipmentConfiguration equipmentConfiguration;
        public EquipmentConfiguration EquipmentConfiguration
        {
            get { return equipmentConfiguration; }
            set { equipmentConfiguration = value; }
        }


        #region AF performance
        /// <summary>
        /// AFオペレーションの再試行パラメータ
        /// </summary>
        public AutoFocusRetryParameter AutoFocusRetry { set; get; }
        
        /// <summary>
        /// AFを打つ部分を指定するための敷き紙
        /// </summary>
        public FootPrintCursor FootPrintCursor { set; get; }

        /// <summary>
        /// プレート上にセットされているスペーサの導入判定。
        /// </summary>
        private bool passesIfInitializedField;
        public bool PassesIfInitializedField
        {
            get { return passesIfInitializedField; }
            set { passesIfInitializedField = value; }
        }

        /// <summary>
        /// 何かしらのスキップ条件が合う場合、AFを打たない。
        /// </summary>
        private bool skipsAutoFocus;
        public bool SkipsAutoFocus
        {
            get { return skipsAutoFocus; }
            set { skipsAutoFocus = value; }
        }

        /// <summary>
        /// Calls the delegate on every read, so the value is whatever the delegate returns at that
        /// moment; SetAFSerchTopLimitPosition starts from it and can only lower it.
        /// </summary>
        public int AfSerchTopLimit_pulse
        {
            get
            {
                return this.GetAfSerchTopLimit_pulseDeleg();
            }
        }
        /// <summary>
        /// Must be set before AFProcess runs, because SetAFSerchTopLimitPosition reads
        /// AfSerchTopLimit_pulse on every call.
        /// </summary>
        public Func<int> GetAfSerchTopLimit_pulseDeleg { set; get; }

        /// <summary>
        /// Serves as the default Z start when no reference data exists, both in
        /// SetAFStartPositionForRetry and in OilyLensFirstFocus, which moves there for every oily
        /// lens without references.
        /// </summary>
        public int AfStartingPos_pulse
        {
            get
            {
                return this.GetAfStartingPos_pulseDeleg();
            }
        }

        /// <summary>
        /// GetAFStartPosition receives this delegate itself instead of the property and calls it
        /// only when no reference data exists.
        /// </summary>
        public Func<int> GetAfStartingPos_pulseDeleg { set; get; }
        /// <summary>
        /// Invoked at the end of each AFExecCurrentField with: whether a usable result exists, the
        /// origin in mm (the teaching origin on failure), the glass thickness in mm or null, and
        /// the peaks.
        /// </summary>
        public Action<bool, decimal?, decimal?, AFPeaks> HasAutoFocusDone { set; get; }

        /// <summary>
        /// ガラス厚補正の有効フラグ
        /// </summary>
        public bool MeasureWithGlassThick { set; get; }
        
        /// <summary>
        /// シーケンスをたどる内、前回実行したAFの結果です。
        /// </summary>
        [Obsolete]
        private int? LatestCGThick_pulse { get; set; }


        /// <summary>
        /// Static, so it applies to all instances: when true, a field that already holds an AF
        /// origin is never refocused; when false, it is refocused whenever its pulse coordinate
        /// differs from the last focused one.
        /// </summary>
        public static bool IsPreferCache { get; set; }

        /// <summary>
        /// Static; when true, AFExecCurrentField moves the stage back after an inward shift or any
        /// retry, because those leave the stage away from the focused field.
        /// </summary>
        public static bool IsBackRushAfterAFRetry { get; set; }
        #endregion

        /// <summary>
        /// ウエル外周を超えた位置からAF位置を移動したときの元の位置
        /// </summary>
        private Field previeosField;

        /// <summary>
        /// 拡張されたデバイス（主にZMotor,XYStage,MultiZMotor用だが、WILなど他の機構用も保持）
        /// </summary>
        IExtendedDeviceManageable extentedDeviceManager;
        /// <summary>
        /// When null, StageMoveXYZ drives the stage and the Z motor separately; when set, one call
        /// through DeviceXYZMotors moves all three axes. It is also passed to the water-lens fill
        /// calls.
        /// </summary>
        public IExtendedDeviceManageable ExtendedDeviceManager {
            set { extentedDeviceManager = value; }
            get { return extentedDeviceManager; }
        }

        private bool isSpeedOnPriority;
        /// <summary>
        /// When true, AFReTry skips the water-lens refill even if the retry requested one.
        /// </summary>
        public bool IsSpeedOnPriority {
            set { isSpeedOnPriority = value; }
            get { return isSpeedOnPriority; }
        }

        /// <summary>
        /// The index is ignored; every call works on StageModel's current field.
        /// </summary>
        public override ExecResult Exec(int index) {
            return this.Exec();
        }

        /// <summary>
        /// Clears the static coordinate and time that Exec records, so the last focused field no
        /// longer stands in for the current one.
        /// </summary>
        public static void InvalidatdCurrentFieldsAfPos() {
            previousFieldCoord = null;
            previousAfExecTime = DateTime.MinValue;
        }

        /// <summary>
        /// AFを実行できるか
        /// </summary>
        public bool IsAFExecEnabled() {
            // isDataSet true lets the check write near-field data as the AF origin or move the
            // stage inward; Exec uses this variant.
            return this.IsAFExecEnabledBase(true);
        }

        /// <summary>
        /// isDataSet false gives the same decision without writing an origin or moving the stage.
        /// </summary>
        public bool IsAFExecEnabledShutterOpen() {
            return this.IsAFExecEnabledBase(false);
        }

        private bool IsAFExecEnabledBase(bool isDataSet) {
            Field currentField = this.StageModel.CurrentField;
            // Without a current field there is nothing to focus.
            if (currentField == null) {
                return false;
            }

            // False here means near data stood in for an out-of-well field, so no measurement is
            // needed; with isDataSet true, the stage may already have moved inward before the
            // checks below.
            if (!this.IsEnableAFInSampleCotainer(currentField, isDataSet)) {
                return false;
            }

            //AF無効パラメータが有効の場合、前の位置と同じFoot Printであればステージは動かない。
            if (this.FocusSetting.IsAutoFocusEnabled && !this.StageModel.ExistsAFOrigin(currentField, this.FootPrintCursor.T)) {
                // With AF enabled, the origin lookup is keyed by footprint T, so each time point
                // needs its own origin; with AF disabled, any stored origin for the field is
                // enough. A missing origin under the applicable lookup means AF must run.
                return true;
            } else if (!this.FocusSetting.IsAutoFocusEnabled && !this.StageModel.ExistsAFOrigin(currentField)) {
                return true;
            }

            // Reached only when an origin exists: compares this field's pulse coordinate with the
            // one Exec recorded after the last AF, unless IsPreferCache keeps the stored origin.
            if (!IsPreferCache && !StageModel.GetFieldCood_pulse(currentField).Equals(previousFieldCoord)) {
                return true;
            }

            // An origin exists and either the cache is preferred or this is the field just
            // focused.
            return false;
        }

        /// <summary>
        /// WellAFPositionの境界の判定を行います。現在位置がWellの外周を超えている場合、近傍データがあればAF実行を行いません。
        /// <para>第2引数（isDataSet）がtrueの場合、近傍データをAF原点にセットするか、ステージをウエル内側へ移動させます。</para>
        /// </summary>
        /// <param name="currentField"></param>
        /// <param name="isDataSet"></param>
        /// <returns>true：AF実行可能、false：近傍データを使用するためAF実行不要</returns>
        private bool IsEnableAFInSampleCotainer(Field currentField, bool isDataSet) {
            // Only containers implementing IWellHandling are bounded; any other container always
            // allows AF.
            SampleContainer selectedSampleContainer = this.measurementContextViewModel.SelectedSampleContainer;
            if (selectedSampleContainer is IWellHandling) {
                IWellHandling wellcontainer = selectedSampleContainer as IWellHandling;
                // Round wells allow half the bottom width plus the retry OverDistance, both scaled
                // by 1000 to match the field coordinates; a width of 6.4 and an OverDistance of
                // 0.5 give 3200 + 500 = 3700.
                double plateBroachingwidth = ((double)wellcontainer.WellBottomWidth_mm) * 1000 / 2 + ((double)this.AutoFocusRetry.OverDistance) * 1000;/* pulse */
                // Rectangular bounds use the bare half width and half height, without the
                // OverDistance margin.
                double innerwidth = ((double)wellcontainer.WellBottomWidth_mm) * 1000 / 2;/* pulse */
                double innerheight = ((double)wellcontainer.WellBottomHeight_mm) * 1000 / 2;/* pulse */
                bool isOver = false;
                if (wellcontainer.WellShape == ShapeType.Round) {
                    // Compares squared radii, so no square root is taken: a field at (3000, 3000)
                    // gives 18,000,000, above 3700² = 13,690,000, so it counts as outside.
                    if (Math.Pow((double)currentField.X, 2) + Math.Pow((double)currentField.Y, 2) > Math.Pow(plateBroachingwidth, 2)) {
                        isOver = true;
                    }
                } else {
                    //多角形時や楕円形時が不明な為、一旦、四角形で判定
                    if (Math.Abs((double)currentField.X) > innerwidth || Math.Abs((double)currentField.Y) > innerheight) {
                        isOver = true;
                    }
                }
                if (isOver) {
                    // Near data at the current footprint T; when present, it replaces a
                    // measurement for the out-of-well field.
                    AutoFocusData nearfield = this.StageModel.GetNearFieldData(currentField, FootPrintCursor.T, false);
                    if (nearfield != null) {
                        if (isDataSet) {
                            Provider.Current.WriteLog(new TraceLog { ClassName = this.GetType().ToString(), Information = "AF_Skip_Using_NearData" });
                            // Converts the near field's AF pulse to mm: 15000 pulses with a
                            // MicronParPulse of 0.1 give 15000 × 0.1 / 1000 = 1.5.
                            decimal afZero = (decimal)nearfield.AfGetResult * ZPositionMotorWrap.MicronParPulse / 1000;
                            ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = afZero;
                            ZPositionMotorWrap.CurrentObjectiveLensDevice.AFObserveOrignAbs_mm = afZero;
                        }
                        // Returns false whether or not the data was written, so
                        // IsAFExecEnabledShutterOpen also reports that no AF is needed.
                        return false;
                    } else {
                        if (isDataSet) {

                            Provider.Current.WriteLog(new TraceLog { ClassName = this.GetType().ToString(), Information = "AF_Position_Change_Inner_SampleContainer" });

                            // Remembers the out-of-well field so that AFExecCurrentField can
                            // return to it after focusing when IsBackRushAfterAFRetry is set.
                            previeosField = currentField;

                            // MoveInnerDistance is scaled like the bounds above and sets how far
                            // inside the well edge the replacement point lands.
                            double oversize = ((double)AutoFocusRetry.MoveInnerDistance) * 1000;//pulse
                            //プレート上のウエルサイズまでの位置を調整
                            if (wellcontainer.WellShape == ShapeType.Round) {
                                // Keeps the direction from the well center and shortens the
                                // radius: (3000, 4000) has d = 5000, sin 0.8 and cos 0.6; with a
                                // half width of 3200 and an inner distance of 200, the new point
                                // is 3000 × (0.6, 0.8) = (1800, 2400).
                                double d = Math.Sqrt(Math.Pow((double)previeosField.X, 2) + Math.Pow((double)previeosField.Y, 2));
                                double sin = (double)previeosField.Y / d;
                                double cos = (double)previeosField.X / d;
                                double oversize_ = (double)wellcontainer.WellBottomWidth_mm * 1000 / 2 - oversize;//pulse
                                this.edgeInSampleContainerField.Y = (decimal)(oversize_ * sin);
                                this.edgeInSampleContainerField.X = (decimal)(oversize_ * cos);
                            } else {
                                // Each axis is clamped separately and keeps its sign; an axis
                                // already inside stays unchanged.
                                if (Math.Abs((double)previeosField.X) > innerwidth) {
                                    this.edgeInSampleContainerField.X = previeosField.X > 0 ? (decimal)(innerwidth - oversize) : (decimal)(-innerwidth + oversize);
                                } else {
                                    this.edgeInSampleContainerField.X = previeosField.X;
                                }
                                if (Math.Abs((double)previeosField.Y) > innerheight) {
                                    this.edgeInSampleContainerField.Y = previeosField.Y > 0 ? (decimal)(innerheight - oversize) : (decimal)(-innerheight + oversize);
                                } else {
                                    this.edgeInSampleContainerField.Y = previeosField.Y;
                                }
                            }
                            // The model's current field now refers to edgeInSampleContainerField,
                            // one instance reused for every inward move, so the AF that follows is
                            // stored under the inner point.
                            this.StageModel.CurrentField = edgeInSampleContainerField;

                            // Moves only XY; the Z start is set later, when the AF run begins.
                            StageMoveBase(FieldStageWrap.GetStageX_pulse(edgeInSampleContainerField), FieldStageWrap.GetStageY_pulse(edgeInSampleContainerField));
                        }
                        // Also true when isDataSet is false, although nothing was moved.
                        return true;
                    }
                } else {
                    return true;
                }
            } else {
                return true;
            }
        }

        public Position AfEndMinusOffsetFromWD {
            set { afEndMinusOffsetFromWD = value; }
            get { return afEndMinusOffsetFromWD; }
        }
        private Position afEndMinusOffsetFromWD;

        public ObjectiveLens ObjectiveLens {
            get {
                // Read by the origin calculation and the search-limit offset; AFProcess assigns
                // StageModel.ObjectiveLens from the same source before computing start positions.
                return this.MSRevolverModel.CurrentObjectiveLens;
            }
        }

        /// <summary>
        /// Static and shared by every instance; written by Exec and reset by
        /// InvalidatdCurrentFieldsAfPos.
        /// </summary>
        private static DateTime previousAfExecTime = DateTime.MinValue;
        /// <summary>
        /// Pulse coordinate of the last field Exec focused; IsAFExecEnabledBase compares the
        /// current field against it.
        /// </summary>
        private static Coord<int> previousFieldCoord = null;
        /// <summary>
        /// When true, StageMoveBackAfterAFRetry first stops XYBackDistance_pulse below the target
        /// on both axes, so the final move always approaches from the same side.
        /// </summary>
        public bool DoXYBacklash {
            get { return doXYBacklash; }
            set { doXYBacklash = value; }
        }
        private bool doXYBacklash = false;

        public int XYBackDistance_pulse {
            get { return xyBackDistance_pulse; }
            set { xyBackDistance_pulse = value; }
        }
        private int xyBackDistance_pulse = 0;
        public int MotorSpeedOilyLens {
            get {
                return motorSpeedOilyLens;
            }
            set {
                motorSpeedOilyLens = value;
            }
        }
        private int motorSpeedOilyLens;


        /// <summary>
        /// XYステージ座標 x (pulse)
        /// </summary>
        public int CurrentX_Pulse {
            // Reads and writes pass through to StageModel; this class keeps no copy of the stage
            // position.
            set { StageModel.CurrentX_Pulse = value; }
            get { return StageModel.CurrentX_Pulse; }
        }

        /// <summary>
        /// XYステージ座標 y (pulse)
        /// </summary>
        public int CurrentY_Pulse {
            set { StageModel.CurrentY_Pulse = value; }
            get { return StageModel.CurrentY_Pulse; }
        }
        
        /// <summary>
        /// 発生したモーションの旧座標 x (pulse)
        /// </summary>
        public int OldX_Pulse {
            // StageMoveBase and StageMoveXYZ fill the old coordinates from the current ones before
            // every move.
            set { StageModel.OldX_Pulse = value; }
            get { return StageModel.OldX_Pulse; }
        }

        /// <summary>
        /// 発生したモーションの旧座標 y (pulse)
        /// </summary>
        public int OldY_Pulse {
            set { StageModel.OldY_Pulse = value; }
            get { return StageModel.OldY_Pulse; }
        }

        private void GETAFErrorShape(AFPeaks pulse) {
            this.MeasurementContextViewModel.AFErrorDetect(pulse);
        }

        /// <summary>
        /// Called by AFExecCurrentFieldBase after each successfully processed run, retries
        /// included, so the view model sees every raw result.
        /// </summary>
        private void GETAFShapeContinuously(AFPeaks pulse) {
            this.MeasurementContextViewModel.AFContinuouslyDetect(pulse);
        }

        /// <summary>
        /// 現在位置のAFの実施
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec() {
            // IsAFExecEnabled may itself write an origin from near data or move the stage inward
            // before it decides.
            if (IsAFExecEnabled()) {
                // The coordinate recorded next is read after AFExecCurrentField, so it reflects
                // the current field at that point, which may have been restored to the original
                // out-of-well field.
                this.AFExecCurrentField();
                // 直前に実行したAF位置情報を保持
                previousFieldCoord = StageModel.GetFieldCood_pulse(StageModel.CurrentField);
                // 直前に実施したAFの開始時刻
                previousAfExecTime = DateTime.Now;
            }
            // The base step runs whether or not AF was needed.
            return base.Exec();
        }

        /// <summary>
        /// AFの現在位置の実施
        /// </summary>
        private void AFExecCurrentField() {
            // Stays true unless a retry path or the first-step error marks the result unreliable;
            // the flag is stored with the origin.
            bool isReliable = true;
            AFPeaks resultShape = null;
            Field currentField = this.StageModel.CurrentField;

            // Set by AFProcess when any retry moved the stage to an offset position, which
            // triggers the move back further down.
            bool doneRetry = false;

            SampleContainer selectedSampleContainer = this.MeasurementContextViewModel.SelectedSampleContainer;
            // AF is skipped when the container's laser AF detects nothing (the device's focus value
            // stands) or when AF is not used. A
            // MissingReferenceLog result then stands in, and the teaching position is reported.
            bool isAFExecuted = selectedSampleContainer.LaserAFDetectType != LaserAFDetectType.Nothing && this.FocusSetting.IsUseAF;
            // A correctable water immersion lens is filled before the first AF run, not only
            // before retries.
            if (isAFExecuted && this.MSRevolverModel.CurrentObjectiveLens.Immersion == ImmersionType.Water && this.MSRevolverModel.CurrentObjectiveLens.IsCorrectWIL) {
                // AF前の水充填はスペーサ上でせないと実際の測定でやることになる
                // 充填エラー発生時、WILControl中で警告メッセージが上がり、実行の可否が操作者にゆだねられるので、ロギングだけしてやすりをかけてない。
                ActionItemWILControl.CheckAndFillWaterLens(this.MSRevolverModel, ExtendedDeviceManager, MeasurementContextViewModel);
            }
            if (isAFExecuted) {
                resultShape = this.AFProcess(ref isReliable, currentField, ref doneRetry);
            } else {
                // This status makes isAFSucceeded false below, so the teaching origin is used.
                resultShape = new AFPeaks {
                    AFFailStatus = EAFFailStatus.MissingReferenceLog,
                    Pattern = EPattern.CalculationError,
                };
            }

            decimal afResultFromBottomSurface_mm;
            // Only MissingReferenceLog counts as failure; a first-step error that fell back on
            // near or old data carries another status, so its substituted pulse is stored as a
            // normal origin.
            bool isAFSucceeded = !(resultShape.AFFailStatus == EAFFailStatus.MissingReferenceLog);
            string mes = "";
            if (isAFSucceeded) {
                int finalizePos;
                // Turns the peaks into the observation origin in mm, plus the final pulse that
                // appears in the log.
                afResultFromBottomSurface_mm = AFResultAnalysis.CalculateObservOrigin(this.ObjectiveLens, selectedSampleContainer, resultShape, out finalizePos);

                mes = "AFResult," + finalizePos.ToString() + ",Success," + resultShape.ResultSurface.ToString() + "," + resultShape.Pattern.ToString() + "," + resultShape.PeakDetectionMode.ToString();

                // The raw pulse kept with the origin is the main peak, which may be a substituted
                // reference pulse.
                int raw = resultShape.MainResult.P;

                // Stored under footprint T together with the raw pulse and the reliability flag.
                this.StageModel.SetAFOrigin(currentField, afResultFromBottomSurface_mm, raw, this.FootPrintCursor.T, isReliable);
                ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = afResultFromBottomSurface_mm;
                ZPositionMotorWrap.CurrentObjectiveLensDevice.AFObserveOrignAbs_mm = afResultFromBottomSurface_mm;
            } else {
                // On failure, the lens's teaching origin is reported, the per-field AF zero is
                // cleared and the lens AF origin is reset to zero.
                afResultFromBottomSurface_mm = ZPositionMotorWrap.CurrentObjectiveLensDevice.ObserveOrignAbs_mm;
                ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = null;
                ZPositionMotorWrap.CurrentObjectiveLensDevice.AFObserveOrignAbs_mm = 0m;
                // Converted back to pulses only for the log: 1.5 mm with a MicronParPulse of 0.1
                // gives 1.5 × 1000 / 0.1 = 15000.
                int raw = (int)(afResultFromBottomSurface_mm * 1000 / ZPositionMotorWrap.MicronParPulse);
                mes = "AFResult," + raw.ToString() + ",Fail(Uses teaching pos)," + resultShape.ResultSurface.ToString() + "," + resultShape.Pattern.ToString() + "," + resultShape.PeakDetectionMode.ToString() + ",";
            }
            // Logging and the move back happen only when the device actually ran.
            if (isAFExecuted) {
                Provider.Current.WriteLog(
                    new ComLog {
                        Direction = ComLog.EDirection.RD,
                        TimeStamp = DateTime.Now,
                        Message = mes
                    }
                  );

                // An inward shift takes precedence: the current field points at the original
                // out-of-well field again and the stage returns there; without
                // IsBackRushAfterAFRetry, previeosField is kept.
                if (this.previeosField != null && IsBackRushAfterAFRetry) {
                    this.StageModel.CurrentField = this.previeosField;
                    this.previeosField = null;
                    StageMoveBackAfterAFRetry(this.StageModel.CurrentField);
                } else if (doneRetry && IsBackRushAfterAFRetry) {
                    // Retries moved XY by offsets, so the stage goes back to the focused field.
                    StageMoveBackAfterAFRetry(currentField);
                }
            }

            decimal? thick_mm;

            // No thickness when AF failed, when glass-thickness correction is off, or when the
            // target surface is the lower glass surface.
            if (!isAFSucceeded || !this.MeasureWithGlassThick || resultShape.TergetSurface == ESurface.GlassLower) {
                thick_mm = null;
            } else {
                //ログ出ししないバージョン
                thick_mm = AFResultAnalysis.CalculateGlassThick_mm(selectedSampleContainer, resultShape);
            }

            // Reports even when AF was skipped, so each executed field produces exactly one
            // callback.
            this.HasAutoFocusDone(isAFSucceeded, afResultFromBottomSurface_mm, thick_mm, resultShape);
        }

        /// <summary>
        /// AF処理メイン
        /// </summary>
        /// <param name="isReliable">有効測定フラグ</param>
        /// <param name="currentField">AF実行位置</param>
        /// <param name="doneRetry">AFRetry実行済みフラグ</param>
        /// <returns>AF結果</returns>
        private AFPeaks AFProcess(ref bool isReliable, Field currentField, ref bool doneRetry) {
            // Deviceクラスのインスタンス化（デバイスクラスのプロパティに紐づけしている）
            IAF af = this.DeviceAF;
            // Both device references are passed down to every run and retry of this call.
            IZMotor zm = this.DeviceZMotor;
            // AF回数（1回目と2回目で異なるパターンを試行）
            int count = 1;
            AutoFocusData oldData = null, nearData = null, oldNearData = null, oldNearDataBeforeLens = null;
            // 配置情報を取得
            oldData = this.StageModel.GetOldData(currentField, this.FootPrintCursor.T - 1);                 //前回測定値
            nearData = this.StageModel.GetNearFieldData(currentField, this.FootPrintCursor.T, false);       //近傍点　測定値
            oldNearData = this.StageModel.GetNearFieldData(currentField, this.FootPrintCursor.T - 1, false);//近傍点　1つ前のデータ
            oldNearDataBeforeLens = this.StageModel.GetNearFieldDataBeforeObjectiveLens(currentField);//近傍点　1つ前のデータからロレボ替え前まで
            // Must come before the start and limit calculations, which read
            // StageModel.ObjectiveLens for immersion and magnification.
            this.StageModel.ObjectiveLens = this.MSRevolverModel.CurrentObjectiveLens;
            // The start and the top limit are computed once and reused by every retry of this
            // call, except that a first failure lowers the start.
            int afStartPos_pulse = this.GetAFStartPosition(oldData, nearData, oldNearData, oldNearDataBeforeLens, currentField);
            int afSearchTopLimit_pulse = SetAFSerchTopLimitPosition(oldData, nearData, oldNearData, oldNearDataBeforeLens);
            // Adds a preliminary pass only for oily lenses without regular references; the normal
            // run follows regardless.
            this.OilyLensFirstFocus(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, this.StageModel.ObjectiveLens, oldData, nearData, oldNearData, oldNearDataBeforeLens);
            AFPeaks result = this.AFExecCurrentFieldBase(af, zm, afStartPos_pulse, afSearchTopLimit_pulse);
            // Pulse of the main peak, or null when there is none, as after a device command error.
            System.Func<AFPeaks, int?> getPulseAfr = (afr) => { return (afr.MainResult == null) ? null : (int?)afr.MainResult.P; };
            int? pulse = getPulseAfr(result);
            // A first failure triggers one retry at an offset position, with a start lowered
            // further below the reference and the refill flag set; count 1 puts it at (+d, −d).
            if (IsAFError(result)) {
                afStartPos_pulse = this.SetAFStartPositionForRetry(oldData, nearData, oldNearData, oldNearDataBeforeLens);
                result = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse, true);
                pulse = getPulseAfr(result);
                doneRetry = true;
                // Verification continues from this count and from the lowered start, so its
                // retries use the next offsets instead of repeating this one.
                count++;
            }

            AFPeaks success1result = null;
            if (IsAFError(result)) {
                isReliable = false;
                // Two failures end the attempt: the result is rebuilt from near or old data when
                // available and marked unreliable.
                return AF_FirstStepError(oldData, nearData, result);
            } else {
                // A good result is cross-checked against the references; success1result receives
                // either this result or a retry outcome.
                this.AutoFocusVerification(oldData, nearData, ref count, ref isReliable, currentField, af, zm, afStartPos_pulse, afSearchTopLimit_pulse, pulse, ref success1result, ref result, ref doneRetry);
                return success1result;
            }
        }

        /// <summary>
        /// 各種検査
        /// </summary>
        /// <param name="oldData">前回測定値</param>
        /// <param name="nearData">撮影位置に近い内一つ前のデータ</param>
        /// <param name="count">AFRetry回数</param>
        /// <param name="isReliable">有効測定かどうか。Retryの度に変わる</param>
        /// <param name="currentField">ステージ位置</param>
        /// <param name="af">AFデバイスプロパティ</param>
        /// <param name="zm">ZMotorデバイスプロパティ</param>
        /// <param name="afStartPos_pulse">初期探索Z型に準ず0パルス目</param>
        /// <param name="afSearchTopLimit_pulse">探索限界</param>
        /// <param name="pulse">AF結果パルス数</param>
        /// <param name="res">検証終了結果</param>
        /// <param name="res1">初期探索AF結果</param>
        /// <param name="doneRetry"></param>
        private void AutoFocusVerification(AutoFocusData oldData, AutoFocusData nearData, ref int count, ref bool isReliable, Field currentField, IAF af, IZMotor zm, int afStartPos_pulse, int afSearchTopLimit_pulse, int? pulse,
                                         ref AFPeaks res, ref AFPeaks res1, ref bool doneRetry
        ) {
            // Results of the parameter-based AF curve are accepted without cross-checking.
            if (FocusSetting.LaserAFType == LaserAFType.AFCurveUsingParameter) {
                res = res1;
                return;
            }
            // Without any reference, the result is confirmed by repeated retries, except in the
            // surface-detection mode.
            if (oldData == null && nearData == null) {
                if (FocusSetting.LaserAFType == LaserAFType.AutoFocusAfterAutoSurfaceDetection) {//AFとAFカーブを併用した時は、再検査を行わない。
                    res = res1;
                    return;
                }
                res = AFRetryNoReferenceData(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, ref count, ref isReliable, currentField, res1);
                doneRetry = true;
                return;
            } else if (oldData != null && nearData == null) {
                // Accepts a result within BeforeAFDiff_Pulse of the previous footprint's value:
                // 12000 stored and 12150 measured differ by 150, which passes a threshold of 200.
                if (Math.Abs(oldData.AfGetResult - (int)pulse) < this.StageModel.BeforeAFDiff_Pulse) {
                    res = res1;
                    return;
                } else {
                    res = AFRetryNoReferenceData(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, ref count, ref isReliable, currentField, res1);
                    doneRetry = true;
                    return;
                }
            } else if (oldData == null && nearData != null) {
                //近隣位置データから得られる閾値。（配置データ（間隔、プレート対角線のMAX距離）、対物、一本化定式に基づく）
                int NearAFDiff_Pulse = this.StageModel.GetNearAFDiff_Pulse(currentField, nearData);
                // Near data uses a threshold computed from this field and the near entry; a miss
                // triggers retries compared against the near pulse.
                if (Math.Abs(nearData.AfGetResult - (int)pulse) < NearAFDiff_Pulse) {
                    res = res1;
                    return;
                } else {
                    res = AFRetryNearData(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, ref count, ref isReliable, currentField, res1, nearData.AfGetResult, NearAFDiff_Pulse);
                    doneRetry = true;
                    return;
                }
            } else {
                //近隣位置データから得られる閾値。（配置データ（間隔、プレート対角線のMAX距離）、対物、一本化定式に基づく）
                int NearAFDiff_Pulse = this.StageModel.GetNearAFDiff_Pulse(currentField, nearData);

                int distnear, distoldnear;
                distnear = Math.Abs(nearData.AfGetResult - (int)pulse);
                distoldnear = Math.Abs(oldData.AfGetResult - (int)pulse);
                // With both references present, agreement with either one is enough; only when
                // both disagree are retries compared with the near pulse.
                if (distnear < NearAFDiff_Pulse || distoldnear < this.StageModel.BeforeAFDiff_Pulse) {
                    res = res1;
                    return;
                } else {
                    res = AFRetryNearData(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, ref count, ref isReliable, currentField, res1, nearData.AfGetResult, NearAFDiff_Pulse);
                    doneRetry = true;
                    return;
                }
            }
        }

        /// <summary>
        /// 油系対物なら真
        /// </summary>
        /// <param name="lens"></param>
        /// <returns></returns>
        private static bool IsOilyLens(ObjectiveLens lens) {
            ImmersionType imm = lens.Immersion;
            // OilAndTank also counts as oily.
            return imm == ImmersionType.Oil || imm == ImmersionType.OilAndTank;
        }

        private void RaiseMessage(AlarmDefines almCode, string msg, string logingInfo) {
            // Writes a trace log tagged with the method name AFExecCurrentField() and the given
            // logging info.
            Provider.Current.WriteLog(new TraceLog { ClassName = this.GetType().ToString(), MethodName = "AFExecCurrentField()", Information = logingInfo });
        }

        private AFPeaks AF_FirstStepError(AutoFocusData oldData, AutoFocusData nearData, AFPeaks res1) {
            // Substitutes the nearest usable reference, near data before old data; its pulse
            // becomes the main peak, so AFExecCurrentField stores it as the origin.
            if (nearData != null) {
                //1206 AutoFocus Failed in x regions
                this.RaiseMessage(AlarmDefines.AutoFocusCurrentFieldFaild_Nearest, nearData.ToMessageString(), "AF_RETRY_ERROR_0_NEARDATA");
                res1.MainResult = new PeakInfo { P = nearData.AfGetResult };
                res1.AFFailStatus = EAFFailStatus.UnexpectedReferenceLog;
            } else if (oldData != null) {
                //1207 AutoFocus IN1PULSE
                this.RaiseMessage(AlarmDefines.AutoFocusCurrentFieldFaild_Previous, oldData.ToMessageString(), "AF_RETRY_ERROR_0_OLDDATA");
                res1.MainResult = new PeakInfo { P = oldData.AfGetResult };
                res1.AFFailStatus = EAFFailStatus.ReferenceLogAvailableWithNarrowSpacing;
            } else {
                //1208 AutoFocus Failed and No Reference Data
                this.RaiseMessage(AlarmDefines.AutoFocusCurrentFieldFaild_Teaching, null, "AF_RETRY_ERROR_0_NOTHINGAF");
                // Without references, the status becomes MissingReferenceLog, which
                // AFExecCurrentField treats as failure and answers with the teaching origin.
                res1.AFFailStatus = EAFFailStatus.MissingReferenceLog;
            }
            return res1;
        }

        /// <summary>
        /// 　AFを実行する位置を決めている。
        /// </summary>
        /// <param name="oldData">前回測定値</param>
        /// <param name="nearData">近傍点の測定値</param>
        /// <param name="currentfield"></param>
        /// <returns></returns>
        private int GetAFStartPosition(AutoFocusData oldData, AutoFocusData nearData, AutoFocusData oldNearData, AutoFocusData oldNearDataBeforeLens, Field currentfield) {
            // Wraps the static overload with this instance's view model, lens, start delegate,
            // system settings and equipment configuration.
            return GetAFStartPosition(
                this.MeasurementContextViewModel,
                this.StageModel.ObjectiveLens,
                this.GetAfStartingPos_pulseDeleg,
                oldData,
                nearData,
                oldNearData,
                oldNearDataBeforeLens,
                SystemSetting.CurrentSetting,
                equipmentConfiguration,
                currentfield
            );
        }

        internal static int GetAFStartPosition(
            MeasurementContextViewModel measurementContextViewModel,
            ObjectiveLens lens,
            Func<int> getAfStartingPos,
            AutoFocusData oldData,
            AutoFocusData nearData,
            AutoFocusData oldNearData,
            AutoFocusData oldNearDataBeforeLens,
            SystemSetting systemsetting,
            EquipmentConfiguration equipmentconfig,
            Field field
        ) {
            int stPos;
            // Any of the three references means the start is derived from its stored AF pulse;
            // otherwise the delegate's default start is used.
            if (nearData != null || oldData != null || oldNearData != null) {
                AutoFocusData rencent;
                //一番近い情報を使用する
                if (nearData != null) {
                    rencent = nearData;
                } else if (oldData != null) {
                    rencent = oldData;
                } else {
                    rencent = oldNearData;
                }

                int field_x_pulse = FieldStageWrap.GetStageX_pulse(field);
                int field_y_pulse = FieldStageWrap.GetStageY_pulse(field);
                // XY offset in pulses between the reference's stage position and this field; the
                // squares are taken in long before Math.Sqrt.
                long x_pulsediff = rencent.StageX_Pulse - field_x_pulse;
                long y_pulsediff = rencent.StageY_Pulse - field_y_pulse;
                // Pulse distance times XYStageResolution: offsets of 3000 and 4000 give 5000, and
                // a resolution of 0.001 makes 5.
                decimal dist_mm = (decimal)Math.Sqrt(x_pulsediff * x_pulsediff + y_pulsediff * y_pulsediff) * equipmentconfig.MotorsSpecification.XYStageResolution;//xyとzの係数が違うから、討伐積分しちゃダメ。

                // プレートのたわみを加味してZ初期値を変更する
                decimal plateDeflectionValue_mm = systemsetting.AutoFocusRetryParameter.PlateDeflectionParameter.PlateDeflectionCoefficient * dist_mm + (decimal)systemsetting.AutoFocusRetryParameter.PlateDeflectionParameter.PlateDeflectionAddition;

                // サンプル厚を加味する
                decimal sampleThickness_mm = measurementContextViewModel.SelectedSampleContainer.SampleThickness_mm * 1000 * (RefractiveIndexes.GetImmersionRefractiveIndex(lens.Immersion) / measurementContextViewModel.SelectedSampleContainer.CoverGlassRefractiveIndex);

                // AF条件により、開始位置を変更する
                int aFMethodByLens = AFConditionProvider.GetAutoFocusParameterOfLens(measurementContextViewModel.SelectedSampleContainer, lens).PEAKNUM;

                // Starts from the reference pulse and lowers it according to PEAKNUM. For PEAKNUM
                // 1, a deflection of 0.12, a thickness of 0.17 and a ZMotorResolution of 0.001
                // give 290, plus an acceleration distance of 100, so 20000 becomes 19610. Any
                // other PEAKNUM keeps the reference pulse.
                stPos = rencent.AfGetResult;
                // For PEAKNUM 2, the thickness alone in Z steps is compared with the acceleration
                // distance: if it is larger, deflection plus thickness is subtracted; otherwise,
                // deflection plus the acceleration distance.
                if (aFMethodByLens == 1) {
                    // AF条件=1の場合
                    stPos -= (int)Math.Round((plateDeflectionValue_mm + sampleThickness_mm) / equipmentconfig.MotorsSpecification.ZMotorResolution + (decimal)systemsetting.AutoFocusRetryParameter.PlateDeflectionParameter.MotorAccelerationDistance);
                } else if (aFMethodByLens == 2) {
                    // AF条件=2の場合
                    stPos -= (int)Math.Round(sampleThickness_mm / equipmentconfig.MotorsSpecification.ZMotorResolution > (decimal)systemsetting.AutoFocusRetryParameter.PlateDeflectionParameter.MotorAccelerationDistance ? (plateDeflectionValue_mm + sampleThickness_mm) / equipmentconfig.MotorsSpecification.ZMotorResolution : plateDeflectionValue_mm / equipmentconfig.MotorsSpecification.ZMotorResolution + (decimal)systemsetting.AutoFocusRetryParameter.PlateDeflectionParameter.MotorAccelerationDistance);
                }
            } else {
                // No reference: the delegate's start is lowered by 15000 pulses below 3×
                // magnification and by 5000 below 5×, so a 2× lens with a start of 40000 begins at
                // 25000.
                stPos = getAfStartingPos();
                if (lens.Magnification < 3 * 1.0M) {
                    stPos -= 15000;
                } else if (lens.Magnification < 5 * 1.0M) {
                    stPos -= 5000;
                }
            }
            return stPos;
        }

        private int SetAFStartPositionForRetry(AutoFocusData oldData, AutoFocusData nearData, AutoFocusData oldNearData, AutoFocusData oldNearDataBeforeLens) {

            int stPos;
            // Unlike the first start, this one also falls back on the data from before the
            // objective change.
            if (nearData != null || oldData != null || oldNearData != null || oldNearDataBeforeLens != null) {
                int rencentPos;
                //一番近い情報を使用する
                if (nearData != null) {
                    rencentPos = nearData.AfGetResult;
                } else if (oldData != null) {
                    rencentPos = oldData.AfGetResult;
                } else if (oldNearData != null) {
                    rencentPos = oldNearData.AfGetResult;
                } else {
                    rencentPos = oldNearDataBeforeLens.AfGetResult;
                }

                int defaultParam = 3500;
                // Thickness × 1.5 converted to pulses: 0.17 with a MicronParPulse of 0.1 gives
                // 2550, so the 3500 default wins.
                int fromSample = (int)(this.MeasurementContextViewModel.SelectedSampleContainer.SampleThickness_mm * 1.5M * 1000 / ZPositionMotorWrap.MicronParPulse);
                int subtractDistan = defaultParam > fromSample ? defaultParam : fromSample;
                int magDiff = 5000;
                // Low magnifications widen the drop only while it is under 5000: at 4× it becomes
                // 10000, and a reference of 20000 gives a start of 10000; at 20× the 5000 floor
                // applies and the start is 15000.
                if (this.StageModel.ObjectiveLens.Magnification < 3 * 1.0M && subtractDistan < 5000) {
                    magDiff = 20000;
                } else if (this.StageModel.ObjectiveLens.Magnification < 5 * 1.0M && subtractDistan < 5000) {
                    magDiff = 10000;
                }
                subtractDistan = subtractDistan > magDiff ? subtractDistan : magDiff;

                stPos = rencentPos - subtractDistan;
            } else {
                // Same default as GetAFStartPosition, but read through AfStartingPos_pulse.
                stPos = this.AfStartingPos_pulse;
                if (this.StageModel.ObjectiveLens.Magnification < 3 * 1.0M) {
                    stPos -= 15000;
                } else if (this.StageModel.ObjectiveLens.Magnification < 5 * 1.0M) {
                    stPos -= 5000;
                }
            }
            return stPos;
        }

        /// <summary>
        /// AF探索上限位置を決める。参照データがあれば、それに基づく位置と既定の上限の小さい方を使う。
        /// </summary>
        /// <param name="oldData"></param>
        /// <param name="nearData"></param>
        /// <param name="oldNearData"></param>
        /// <returns></returns>
        private int SetAFSerchTopLimitPosition(AutoFocusData oldData, AutoFocusData nearData, AutoFocusData oldNearData, AutoFocusData oldNearDataBeforeLens) {
            // Starts at the default limit and only ever lowers it.
            int afsearchTopLimit_pulse = this.AfSerchTopLimit_pulse;
            if (nearData != null || oldData != null || oldNearData != null || oldNearDataBeforeLens != null) {
                int closerPos;
                //対物変更による増分 (具体的には「最大対物 WDμm+WD終点μm」）
                int newObjectiveUpProfit = (int)(this.ObjectiveLens.WorkingDistance * 10000 - this.AfEndMinusOffsetFromWD.Micron * 10);//μm→mm→pulse

                //一番近い情報を使用する
                if (nearData != null) {
                    closerPos = nearData.AfGetResult + newObjectiveUpProfit;

                } else if (oldData != null) {
                    closerPos = oldData.AfGetResult + newObjectiveUpProfit;

                } else if (oldNearData != null) {
                    closerPos = oldNearData.AfGetResult + newObjectiveUpProfit;

                } else {
                    // With only the before-lens data present, the limit stays at its default
                    // because closerPos equals it.
                    closerPos = this.AfSerchTopLimit_pulse;
                }

                if (closerPos < afsearchTopLimit_pulse) {
                    afsearchTopLimit_pulse = closerPos;
                }
            }
            return afsearchTopLimit_pulse;
        }

        /// <summary>
        /// マージンなしで、Retryしてみる
        /// </summary>
        /// <param name="af"></param>
        /// <param name="zm"></param>
        /// <param name="afStartPos_pulse">初期探索Z型に準ず0パルス目</param>
        /// <param name="afSearchTopLimit_pulse">探索限界</param>
        /// <param name="isReliable"></param>
        private AFPeaks AFRetryNoReferenceData(IAF af, IZMotor zm, int afStartPos_pulse, int afSearchTopLimit_pulse, ref int count, ref bool isReliable, Field currentField, AFPeaks New1) {
            //2回目のリトライ
            AFPeaks New2 = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse);
            // Each attempt advances count, so the next retry lands at a different offset.
            count++;
            // A failed second attempt is repeated once at the next offset with the refill flag
            // set.
            if (IsAFError(New2)) {
                //2回目のリトライの結果がエラーの場合は、BackRushを入れてリトライ
                New2 = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse, true);
                count++;
            }

            // When both attempts fail, the original first result is returned and marked
            // unreliable.
            if (IsAFError(New2)) {
                isReliable = false;
                Provider.Current.WriteLog(new TraceLog() {
                    ClassName = this.GetType().ToString(),
                    MethodName = "AFRetryNoReferenceData()",
                    Information = "AF_RETRY_ERROR_1",
                });
                return New1;
            } else {
                System.Func<AFPeaks, int?> getPulseAfr = this.getPulseAfr;
                int pulse1 = getPulseAfr(New1).GetValueOrDefault();
                int pulse2 = getPulseAfr(New2).GetValueOrDefault();

                // Two consistent results confirm the position: 12000 and 12040 agree when
                // MinNearAFDiff_Pulse is 50, and the newer one is returned.
                if (Math.Abs(pulse1 - pulse2) <= this.StageModel.MinNearAFDiff_Pulse) {
                    Provider.Current.WriteLog(new TraceLog() {
                        ClassName = this.GetType().ToString(),
                        MethodName = "AFRetryNoReferenceData()",
                        Information = "AF_RETRY_SUCCESS_1",
                    });
                    return New2;
                } else {
                    //3回目のリトライ
                    AFPeaks New3 = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse, true);
                    count++;
                    int pulse3 = getPulseAfr(New3).GetValueOrDefault();
                    if (!IsAFError(New3) && Math.Abs(pulse2 - pulse3) <= this.StageModel.MinNearAFDiff_Pulse) {
                        Provider.Current.WriteLog(new TraceLog() {
                            ClassName = this.GetType().ToString(),
                            MethodName = "AFRetryNoReferenceData()",
                            Information = "AF_RETRY_SUCCESS_2",
                        });
                        return New3;//3回目の結果を検査データにする
                    } else {
                        // No agreement: the result is unreliable; the second result is returned if
                        // the third failed, otherwise the third.
                        isReliable = false;
                        if (IsAFError(New3)) {
                            Provider.Current.WriteLog(new TraceLog() {
                                ClassName = this.GetType().ToString(),
                                MethodName = "AFRetryNoReferenceData()",
                                Information = "AF_RETRY_ERROR_2",
                            });
                            return New2;//2回目の結果を検査データにする
                        }
                        Provider.Current.WriteLog(new TraceLog() {
                            ClassName = this.GetType().ToString(),
                            MethodName = "AFRetryNoReferenceData()",
                            Information = "AF_RETRY_ERROR_3",
                        });
                        return New3;
                    }
                }
            }
        }

        /// <param name="af"></param>
        /// <param name="zm"></param>
        /// <param name="Near_pulse">チェックデータが比較対象とする方のポイント</param>
        /// <param name="NearAFDiff_Pulse"></param>
        /// <param name="afStartPos_pulse">初期探索Z型に準ず0パルス目</param>
        /// <param name="afSearchTopLimit_pulse">探索限界</param>
        /// <param name="isReliable"></param>
        /// <param name="currentField"></param>
        private AFPeaks AFRetryNearData(IAF af, IZMotor zm, int afStartPos_pulse, int afSearchTopLimit_pulse, ref int count, ref bool isReliable, Field currentField, AFPeaks New1, int Near_pulse, int NearAFDiff_Pulse) {

            // A missing pulse reads as 0 through GetValueOrDefault.
            int pulse1 = this.getPulseAfr(New1).GetValueOrDefault();
            AFPeaks New2 = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse);
            int pulse2 = this.getPulseAfr(New2).GetValueOrDefault();
            count++;

            // Count was already advanced above, so this refill retry uses the next offset.
            if (IsAFError(New2)) {
                //2回目のリトライの結果がエラーの場合は、BackRushを入れてリトライ
                New2 = this.AFReTry(af, zm, afStartPos_pulse, afSearchTopLimit_pulse, currentField, count, this.StageModel.RetryDistance_Pulse, true);
                pulse2 = this.getPulseAfr(New2).GetValueOrDefault();
            }

            // Builds the comparison details that are appended to the trace log below.
            string info = "";
            info += ",Near=" + Near_pulse.ToString();
            info += "New1=" + (pulse1).ToString();
            if (IsAFError(New2)) {
                info += "New2= Error";
                info += "Near-New1=" + (Near_pulse - pulse1).ToString();
            } else {
                info += "New2=" + (pulse2).ToString();
                info += "Near-New1=" + (Near_pulse - pulse1).ToString();
                info += "Near-New2=" + (Near_pulse - pulse2).ToString();
                info += "New2-New1=" + (pulse2 - pulse1).ToString();
            }

            // Accepts the second result when it lies within NearAFDiff_Pulse of the near pulse:
            // near 18000 and 18100 pass a threshold of 150.
            int df = Math.Abs(Near_pulse - pulse2);
            if (!IsAFError(New2) && df <= NearAFDiff_Pulse) {
                Provider.Current.WriteLog(new TraceLog() {
                    ClassName = this.GetType().ToString(),
                    MethodName = "AFRetryNearData()",
                    Information = "AF_RETRY_SUCCESS11" + info,
                });
                return New2;
            } else {

                // Otherwise, two consistent new results outweigh the near data.
                if (!IsAFError(New2) && Math.Abs(pulse1 - pulse2) <= this.StageModel.MinNearAFDiff_Pulse) {
                    Provider.Current.WriteLog(new TraceLog() {
                        ClassName = this.GetType().ToString(),
                        MethodName = "AFRetryNearData()",
                        Information = "AF_RETRY_SUCCESS12" + info,
                    });
                    return New2;
                }

                isReliable = false;
                //1206
                this.RaiseMessage(AlarmDefines.AutoFocusCurrentFieldFaild_Nearest, Near_pulse.ToString(), "AF_RETRY_ERROR_12_Near");
                // Neither check passed: the near pulse replaces the measurement with status
                // UnexpectedReferenceLog, which AFExecCurrentField still stores as an origin, and
                // the detection fields are copied from the second result.
                return new AFPeaks(new PeakInfo() { P = Near_pulse }) {
                    AFFailStatus = EAFFailStatus.UnexpectedReferenceLog,
                    Pattern = New2.Pattern,
                    PeakDetectionMode = New2.PeakDetectionMode,
                    TergetSurface = New2.TergetSurface,
                    ResultSurface = New2.ResultSurface
                };
            }
        }

        /// <summary>
        /// Negation of AFResultAnalysis.IsAFSuccessed; used after every attempt to decide whether
        /// to retry.
        /// </summary>
        public static bool IsAFError(AFPeaks pattern) {
            return !AFResultAnalysis.IsAFSuccessed(pattern);
        }


        /// <summary>
        /// 位置をずらしてAFを再試行する
        /// </summary>
        /// <param name="af">AFデバイス</param>
        /// <param name="zm">ZMotorデバイス</param>
        /// <param name="afStartPos_pulse">初期探索Z型に準ず0パルス目</param>
        /// <param name="afSearchTopLimit_pulse">探索限界</param>
        /// <param name="field">プレート上位置</param>
        /// <param name="count"></param>
        /// <returns>AF結果</returns>
        private AFPeaks AFReTry(IAF af, IZMotor zm, int afStartPos_pulse, int afSearchTopLimit_pulse, Field field, int count, int base_Distance, bool wilrefill = false) {
            // count 1 gives nn 0, nr 1 and (+d, −d); count 4 gives nn 1, nr 0 and (+2d, +2d), so
            // each group of four widens the square by one base distance.
            int nn = count / 4; //0,0,0,0,1,1,1,1, 2,2,2,2, 3,3,3,3, 4,4,4,4, ...
            int nr = count % 4; //0,1,2,3,0,1,2,3, 0,1,2,3, 0,1,2,3, 0,1,2,3, ...
            int retryOffset_X = 0, retryOffset_Y = 0;
            //nn,nrを２進数２ビットに見立てたやつを２つ並べて順番通り出力している感じ
            if (nr == 0) { retryOffset_X = base_Distance * (nn + 1); retryOffset_Y = base_Distance * (nn + 1); } //(+,+)
            if (nr == 1) { retryOffset_X = base_Distance * (nn + 1); retryOffset_Y = -base_Distance * (nn + 1); } //(+,-)
            if (nr == 2) { retryOffset_X = -base_Distance * (nn + 1); retryOffset_Y = base_Distance * (nn + 1); } //(-,+)
            if (nr == 3) { retryOffset_X = -base_Distance * (nn + 1); retryOffset_Y = -base_Distance * (nn + 1); } //(-,-)

            //ステージは微妙にぶれるので同じ値は基本的に使用せず、ぶれた値をいちいち取る。
            int afX = FieldStageWrap.GetStageX_pulse(field) + retryOffset_X;
            int afY = FieldStageWrap.GetStageY_pulse(field) + retryOffset_Y;

            // Offsets are added to the field's own stage pulses rather than to the last retry
            // point, and XY moves together with Z to the start position.
            StageMoveXYZ(afX, afY, afStartPos_pulse);

            // The refill comes after the move and before the AF run, only for correctable water
            // lenses when speed is not prioritized.
            if (!IsSpeedOnPriority && this.MSRevolverModel.CurrentObjectiveLens.Immersion == ImmersionType.Water && this.MSRevolverModel.CurrentObjectiveLens.IsCorrectWIL && wilrefill) {
                RefillWaterImmersionLens();
            }

            return AFExecCurrentFieldBase(af, zm, afStartPos_pulse, afSearchTopLimit_pulse);

        }

        private void StageMoveBackAfterAFRetry(Field field) {
            if (DoXYBacklash) {
                // First stops XYBackDistance_pulse below the target on both axes: a target of
                // (10000, 5000) with 200 stops at (9800, 4800).
                int tmpX = FieldStageWrap.GetStageX_pulse(field) - this.XYBackDistance_pulse;
                int tmpY = FieldStageWrap.GetStageY_pulse(field) - this.XYBackDistance_pulse;
                StageMoveBase(tmpX, tmpY);
            }
            // The final move goes to the field's own pulses.
            int x = FieldStageWrap.GetStageX_pulse(field);
            int y = FieldStageWrap.GetStageY_pulse(field);
            StageMoveBase(x, y);
        }

        /// <summary>
        /// Records the old position before overwriting the model, then commands only XY; Z is not
        /// touched.
        /// </summary>
        private void StageMoveBase(int nextX_Pulse, int nextY_Pulse) {
            this.OldX_Pulse = this.CurrentX_Pulse;
            this.OldY_Pulse = this.CurrentY_Pulse;
            this.CurrentX_Pulse = nextX_Pulse;
            this.CurrentY_Pulse = nextY_Pulse;
            this.DeviceStage.SetMove(0, nextX_Pulse, nextY_Pulse);
        }

        /// <summary>
        /// Same bookkeeping as StageMoveBase, with Z added.
        /// </summary>
        private void StageMoveXYZ(int nextX_Pulse, int nextY_Pulse, int nextZ_Pulse) {
            this.OldX_Pulse = this.CurrentX_Pulse;
            this.OldY_Pulse = this.CurrentY_Pulse;
            this.CurrentX_Pulse = nextX_Pulse;
            this.CurrentY_Pulse = nextY_Pulse;
            if (this.ExtendedDeviceManager == null) {
                // Without the extended devices' XYZ motors (the ICM), XY moves on the stage and Z on the Z motor.
                this.DeviceStage.SetMove(0, nextX_Pulse, nextY_Pulse);
                this.DeviceZMotor.SetMove(nextZ_Pulse);
                return;
            }
            // One combined command moves all three axes.
            this.ExtendedDeviceManager.DeviceXYZMotors.SetMove(
                nextX_Pulse, nextY_Pulse, nextZ_Pulse, 1
            );
        }

        /// <summary>
        /// 油系対物のはじめてのAF処理
        /// </summary>
        /// <param name="af"></param>
        /// <param name="zm"></param>
        /// <param name="afStartPos_pulse"></param>
        /// <param name="afSearchTopLimit_pulse"></param>
        /// <param name="lens"></param>
        /// <param name="oldData"></param>
        /// <param name="nearData"></param>
        /// <param name="oldnearData"></param>
        private void OilyLensFirstFocus(
            IAF af, IZMotor zm,
            int afStartPos_pulse, int afSearchTopLimit_pulse,
            ObjectiveLens lens,
            AutoFocusData oldData, AutoFocusData nearData, AutoFocusData oldNearData, AutoFocusData oldNearDataBeforeLens
        ) {

            // True only when none of the three regular references exists; the before-lens data
            // does not count.
            bool oldata_null = (oldData == null && nearData == null && oldNearData == null);
            bool isOilyLens = IsOilyLens(this.StageModel.ObjectiveLens);

            // Oily lenses without references get a preliminary pass: move to the default start,
            // set speed 0, optionally visit the before-lens focus and come back to the computed
            // start, run the device, then set speed 3.
            if (oldata_null && isOilyLens) {
                zm.SetMove(this.AfStartingPos_pulse); // AF開始位置へ移動
                // Pauses of 20 ms follow the moves, and 500 ms are spent at the before-lens focus
                // before returning.
                Thread.Sleep(20);
                zm.SetSpeed(0);

                if (oldNearDataBeforeLens != null) {
                    zm.SetMove(oldNearDataBeforeLens.AfGetResult);
                    Thread.Sleep(500);
                    zm.SetMove(afStartPos_pulse);
                    Thread.Sleep(20);
                }

                // The peaks of this pass are not read; AFExecCurrentFieldBase runs the device
                // again afterwards.
                af.AF_ExecMode2(afSearchTopLimit_pulse);
                zm.SetSpeed(3);
            }
        }

        /// <summary>
        /// 基幹AFメソッド
        /// </summary>
        /// <param name="af"></param>
        /// <param name="zm"></param>
        /// <param name="afStartPos_pulse"></param>
        /// <param name="afSearhTopLimit_pulse"></param>
        /// <returns></returns>
        private AFPeaks AFExecCurrentFieldBase(IAF af, IZMotor zm, int afStartPos_pulse, int afSearhTopLimit_pulse) {
            // ZMotorが別の位置なら探索開始位置に移動する
            if (zm.GetMove() != afStartPos_pulse) {
                // Moves Z only when the motor reports a position other than the start.
                zm.SetMove(afStartPos_pulse);
            }
            // AF実行
            af.AF_ExecMode2(afSearhTopLimit_pulse);
            // パターン取得と判定

            var objLens = ZPositionMotorWrap.CurrentObjectiveLensDevice;
            var samplecont = this.MeasurementContextViewModel.SelectedSampleContainer;
            // The detection logic depends on the selected container and the current objective
            // device.
            PeakSurfaceDetectLogic logic = AFConditionProvider.GetPeakDetectLogic(samplecont, objLens);
            AFSurfaceDetectionProcess afProcessorOfIt = new AFSurfaceDetectionProcess();
            // Peaks are read from DeviceAF, not from the af argument; AFProcess passes DeviceAF as
            // af, so within this class both are the same device.
            afProcessorOfIt.ReadAFPeak = (
                (pknum) => { return this.DeviceAF.GetPeak(pknum); }
            );
            AFPeaks AF = null;
            try {
                AF = afProcessorOfIt.Process(
                    logic, objLens, samplecont, null, true
                );
                // Copies the static flag from ActionItemSendAutoFocusParams onto the result.
                AF.IsBottomDetectAndPlusOffset = ActionItemSendAutoFocusParams.IsBottomDetectAndPlusOffset;

            } catch (RemoteDeviceBaseCommandException) {
                Provider.Current.WriteLog(new TraceLog() {
                    ClassName = this.GetType().ToString(),
                    MethodName = "AFExecCurrentFieldBase()",
                    Information = "AF_COMMAND_ERROR",
                });
                // A device command error becomes a CalculationError result without a main peak,
                // for which getPulseAfr returns null.
                return new AFPeaks { Pattern = EPattern.CalculationError };
            }
            // Logs the raw main peak of every processed run, retries included.
            string mes = "AFResult," + AF.MainResult.P.ToString() + ",raw," + AF.ResultSurface.ToString() + "," + AF.Pattern.ToString() + "," + AF.PeakDetectionMode.ToString();
            ComLog log = new ComLog {
                Direction = ComLog.EDirection.RD,
                TimeStamp = DateTime.Now,
                Message = mes
            };
            Provider.Current.WriteLog(log);

            // AFパターン取得
            this.GETAFShapeContinuously(AF);

            return AF;
        }

        /// <summary>
        /// WILの充填を行う。
        /// </summary>
        private void RefillWaterImmersionLens() {
            // WIL取得
            WIL wil = (WIL)this.MSRevolverModel.CurrentObjectiveLens.WaterImmersionLensIndex.Value;
            // 充填
            ActionItemWILControl.ExecWaterLensControl(this.ExtendedDeviceManager, wil, WILActionMode.RequestFill, this.MeasurementContextViewModel);

        }

        /// <summary>
        /// ウエル外周を超えた場合にAFを実行するウエル内側の位置
        /// </summary>
        private Field edgeInSampleContainerField = new Field();

        /// <summary>
        /// AF結果のパルス値を取得する。結果がなければnull。
        /// </summary>
        private System.Func<AFPeaks, int?> getPulseAfr = (afr) => {
            // Shared by the retry methods, which turn null into 0 with GetValueOrDefault.
            return
                (afr.MainResult == null)
                ? (int?)null
                : (int?)afr.MainResult.P;
        };
    }
}
