/*
 * Builds autofocus settings for the current objective lens and the selected sample container and
 * writes them to the AF device before the base step runs. SendAFParams reads the lens from the
 * shared revolver model, looks up per-lens settings and takes peak parameters from
 * AFConditionProvider. It then sets gain, thresholds, averaging, offsets, cover-glass thickness
 * converted to motor pulses, the scan length RECLEN and its interval. RECLEN comes from one of two
 * machine-specific routines, and both cap it at 12000 and raise RECINTERVAL when the unsplit
 * length is too long.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemSendAutoFocusParams : ActionItem
    {
        /// <summary>
        /// Static, so all instances share the value left by the most recent send; it is reset at
        /// the start of each SendAFParams.
        /// </summary>
        public static bool IsBottomDetectAndPlusOffset = false;

        private StageModel stageModel;
        private IAF deviceAF;
        private MSRevolverModel msRevolverModel;
        private MeasurementContext measurementContext;
        private EquipmentProvider equipmentProvider;

        public StageModel StageModel { get => stageModel; set => stageModel = value; }
        public IAF DeviceAF { get => deviceAF; set => deviceAF = value; }
        public MSRevolverModel MSRevolverModel { get => msRevolverModel; set => msRevolverModel = value; }
        public MeasurementContext MeasurementContext { get => measurementContext; set => measurementContext = value; }
        public EquipmentProvider EquipmentProvider { get => equipmentProvider; set => equipmentProvider = value; }

        /// <summary>
        /// The index is ignored; both overloads perform the same send.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            return Exec();
        }

        public override ExecResult Exec()
        {
            // AF params
            SendAFParams();

            return base.Exec();
        }

        private void SendAFParams()
        {
            IsBottomDetectAndPlusOffset = false;

            var af = DeviceAF;
            // A current lens is required: ActionItemMSRevolver sets it to null after a failed
            // revolver move, and reading ProductInformation then throws, as does the dictionary
            // indexer when the lens name has no entry.
            var lens = MSRevolverModel.CurrentObjectiveLens;
            var lensafparam = EquipmentProvider.AfParameterOfLensDic[lens.ProductInformation.Name];
            var sampleContainer = MeasurementContext.SelectedSampleContainer;
            bool isBottomDetect = AFConditionProvider.IsBottomDetect(sampleContainer, lens);
            bool isLongRange = AFConditionProvider.IsLongRange(sampleContainer, lens);

            var afprm = AFConditionProvider.GetAutoFocusParameterOfLens(sampleContainer, lens);

            af.AFGain = afprm.GAIN;
            //OBC-中間層用光学の例外対応
            //2回目AFで暗いスライドガラス下面が検出できない場合のためGain最大
            if (!sampleContainer.IsAF2ndPeekDetectable && lens.Immersion == ImmersionType.MiddleLayer)
            {
                // Overrides the lens gain with the configured maximum gain limit.
                af.AFGain = EquipmentProvider.AFParamList.Limit.GAINLimit.Max;
            }

            af.RECTHRESH = afprm.RECTHRESH;
            af.AVRGNUM1 = afprm.AVRGNUM1;
            af.AVRGNUM2 = afprm.AVRGNUM2;
            af.CGRANGE = afprm.CGRANGE;
            af.OBSOFFSET = afprm.OBSOFFSET;
            af.PEAKNUM = 0;

            //IFU part3 T260-V1.1
            if (isBottomDetect)
            {
                //S / Mレンズの場合，補正を実施
                if (lens.Magnification > 5 || (lens.Magnification < 5 && isLongRange))
                {
                    IsBottomDetectAndPlusOffset = true;
                }
            }

            var focusmV = sampleContainer.AFCorrectedCoverGlassThickness_mm * 1000 / ZPositionMotorWrap.MicronParPulse;
            // A zero index counts as unset and becomes glass, which also keeps the division below
            // from dividing by zero.
            var refractiveIndex = sampleContainer.CoverGlassRefractiveIndex == 0 ? RefractiveIndexes.Glass : sampleContainer.CoverGlassRefractiveIndex;

            //containerの厚みが1mmとかのとき，AF動作中に回しすぎてしまうことに対応
            //+0.5でマイナスかつ不足する時に0でも動作できるようにする
            af.CGTHICK = (int)(focusmV / refractiveIndex + 0.5m);

            //reclen
            //For CQV
            if (EquipmentProvider.Config.MachineType == EMachineType.CQ)
            {
                CalculateRECLENforCQV(sampleContainer, lens, isBottomDetect, afprm, refractiveIndex, lensafparam, af);
            }

            //For CQ1
            else
            {
                CalculateRECLENforCQ1(sampleContainer, lens, isBottomDetect, afprm, refractiveIndex, af);
            }

            //reclen interval
            if (afprm.RECINTERVAL != null)
            {
                af.RECINTERVAL = afprm.RECINTERVAL.Value;
            }
        }

        private void CalculateRECLENforCQ1(SampleContainer sampleContainer, ObjectiveLens lens, bool isBottomDetect, AutoFocusPeakParameter prms, decimal refractiveIndex, IAF af)
        {
            // Because && binds tighter than ||, the preset RECLEN is used for a top-cell slide,
            // for a dish, chamber or plate at most 0.3 mm thick, for magnification under 3, or for
            // bottom detection.
            if (sampleContainer is PreparedSlide && (sampleContainer as PreparedSlide).CellPosition == ECellPosition.Top || (((sampleContainer is Dish || sampleContainer is CoverGlassChamber || sampleContainer is Microplate) && sampleContainer.SampleThickness_mm <= 0.3m) || lens.Magnification < 3) || isBottomDetect)
            {
                af.RECLEN = prms.RECLEN;
            }
            else
            {
                decimal gain = 1.30m;
                if (lens.Magnification < 5)
                {
                    gain = 2.0m;
                }

                // For example, a 0.5 mm sample with gain 1.3, resolution 0.1 and index 1.5 gives
                // 500*1.3/0.15, truncated to 4333.
                var reclen = (int)(sampleContainer.SampleThickness_mm * 1000 * gain / (EquipmentProvider.Config.MotorsSpecification.ZMotorResolution * refractiveIndex));

                //RECLENINTERVALが指定されている場合の対応
                //指定の間隔でRECLEN分を範囲スキャンできる値にしておく
                var rec = reclen;
                if (prms.RECINTERVAL != null)
                {
                    // The length is split over RECINTERVAL+1 segments: 24000 with interval 1
                    // becomes 12000.
                    reclen = reclen / (prms.RECINTERVAL.Value + 1);
                }

                if (reclen > 12000)
                {
                    reclen = 12000;

                    // With a null interval the lifted comparison is false and the loop is skipped.
                    // Otherwise, rec 30000 with interval 1 gives 15000, still over 12000, so the
                    // interval becomes 2, and 10000 then stops the loop.
                    while (prms.RECINTERVAL + 1 != null && rec / (prms.RECINTERVAL + 1) > 12000 && prms.RECINTERVAL < 256)
                    {
                        ++prms.RECINTERVAL;
                    }
                }
                else
                {
                    // Rounds up to a multiple of 100: 4333 becomes 4400, and 1200 stays.
                    reclen = reclen % 100 == 0 ? reclen : reclen + 100 - (reclen % 100);
                }

                af.RECLEN = reclen;
            }
        }

        private void CalculateRECLENforCQV(SampleContainer sampleContainer, ObjectiveLens lens, bool isBottomDetect, AutoFocusPeakParameter prms, decimal refractiveIndex, AutoFocusParameter lensafparam, IAF af)
        {
            if ((sampleContainer is PreparedSlide && (sampleContainer as PreparedSlide).CellPosition == ECellPosition.Top) || lens.Magnification < 3 || isBottomDetect)
            {
                af.RECLEN = prms.RECLEN;
                return;
            }

            var thickness = sampleContainer.SampleThickness_mm;
            var refractiveindex = RefractiveIndexes.GetImmersionRefractiveIndex(lens.Immersion);

            // BaseRecLen is shifted by the thickness beyond 0.17 mm, scaled by immersion index
            // over cover-glass index; 0.67 mm, equal indexes and resolution 0.5 add 1000. Thinner
            // samples subtract.
            var reclen = lensafparam.BaseRecLen + (int)Math.Round((thickness - 0.17m) * refractiveindex / refractiveIndex * (1000m / EquipmentProvider.Config.MotorsSpecification.ZMotorResolution));
            //RECLENINTERVAL
            var orig = reclen;
            if (prms.RECINTERVAL != null) reclen = reclen / (prms.RECINTERVAL.Value + 1);
            // Unlike the CQ1 path, this length is not rounded to 100.
            if (reclen > 12000)
            {
                reclen = 12000;

                while (prms.RECINTERVAL + 1 != null && orig / (prms.RECINTERVAL + 1) > 12000 && prms.RECINTERVAL < 256)
                    ++prms.RECINTERVAL;
            }

            af.RECLEN = reclen;
        }
    }
}
