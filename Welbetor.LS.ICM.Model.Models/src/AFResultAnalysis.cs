/*
 * Interprets an AFPeaks result from surface detection: it decides success, derives cover glass
 * thickness from the gap between the upper and lower peaks, and turns the main peak into an
 * observation origin in mm and pulses. CalculateObservOrigin runs CalculateOptSampleTick first to
 * get an offset that depends on sample kind, target surface and detection mode, then adds it to
 * the main peak position. Refractive indexes and unit conversions come from AFCalcUtil.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AFResultAnalysis
    {
        /// <summary>
        /// オートオフォーカス良否判定
        /// </summary>
        public static bool IsAFSuccessed(AFPeaks afpks)
        {
            // A null result counts as failure.
            if (afpks == null)
            {
                return false;
            }

            // If either predicate matches, the result is a success. The first matches any pattern
            // other than SampleLost and SecondPeakLost. The second matches SecondPeakLost in
            // double-peak mode aimed at the lower glass surface, where the one peak found is used
            // as that surface.
            var ngPredicates = new List<Predicate<AFPeaks>>();
            ngPredicates.Add(ptn => (ptn.Pattern != EPattern.SampleLost && ptn.Pattern != EPattern.SecondPeakLost));
            ngPredicates.Add(ptn => ptn.Pattern == EPattern.SecondPeakLost && ptn.TergetSurface == ESurface.GlassLower && ptn.PeakDetectionMode == EPeakDetectionMode.Double);

            return ngPredicates.Any(f => f(afpks));
        }



        /// <summary>
        /// AFで断点された２ピークからカバーガラスの厚さを計算します
        /// </summary>
        public static decimal? CalculateGlassThick_mm(SampleContainer sampleContainer, AFPeaks afRes)
        {
            decimal? glassThick_mm = null;

            // Thickness is computed only when both cover peaks exist from a complete double-peak
            // detection; otherwise null is returned.
            if (afRes != null
                && afRes.CoverUpper != null
                && afRes.CoverLower != null
                && afRes.PeakDetectionMode == EPeakDetectionMode.Double
                && afRes.Pattern != EPattern.SecondPeakLost)
            {
                // ガラス厚＝（上面ピークＺ位置ー下面ピークＺ位置）＊Z移動単位（μｍ）×屈折率
                var uM = ((decimal)(afRes.CoverUpper.P - afRes.CoverLower.P) * ZPositionMotorWrap.MicronParPulse * AFCalcUtil.GetRefractiveIndex(sampleContainer));
                // Example: a 200-pulse gap gives 200 × MicronParPulse × index µm, which is then
                // divided by 1000 to give mm.
                glassThick_mm = uM / 1000; // μｍ to mm;
            }

            return glassThick_mm;
        }

        /// <summary>
        /// Computes the offset from the detected peak to the observation plane, in mm and
        /// separately in pulses, by scaling a glass thickness by the ratio of the immersion index
        /// to the cover glass index. Both outputs stay zero for combinations not handled below.
        /// </summary>
        private static void CalculateOptSampleTick(
            ObjectiveLens lens,
            SampleContainer sample,
            AFPeaks afRes,
            out decimal optCGTick_mm,
            out int optCGTick_pulse)
        {
            optCGTick_mm = default(decimal);
            optCGTick_pulse = default(int);
            var sampleRI = RefractiveIndexes.GetImmersionRefractiveIndex(lens.Immersion) / AFCalcUtil.GetRefractiveIndex(sample);

            // For slides with cells at the bottom, the lower surface adds the slide glass
            // thickness and the upper surface subtracts the cover glass thickness.
            if (sample is PreparedSlide && (sample as PreparedSlide).CellPosition == ECellPosition.Bottom)
            {
                switch (afRes.TergetSurface)
                {
                    case ESurface.GlassLower:
                        optCGTick_mm = (sample as PreparedSlide).SlideGlassThickness_mm * sampleRI;
                        // The pulse value is converted from the same mm product, so it is
                        // truncated on its own rather than derived from optCGTick_mm.
                        optCGTick_pulse = AFCalcUtil.MmToPulse((sample as PreparedSlide).SlideGlassThickness_mm * sampleRI);
                        break;
                    case ESurface.GlassUpper:
                        optCGTick_mm = -sample.CoverGlassThickness_mm * sampleRI;
                        optCGTick_pulse = -AFCalcUtil.MmToPulse(sample.CoverGlassThickness_mm * sampleRI);
                        break;
                    default:
                        break;
                }
                return;
            }
            // Other samples get an offset only when the lower glass surface was targeted and
            // UseAFCreectedCGThickness allows the AF-corrected cover glass thickness.
            switch (afRes.TergetSurface)
            {
                case ESurface.GlassLower:
                    optCGTick_mm = UseAFCreectedCGThickness(afRes)
                        ? sample.AFCorrectedCoverGlassThickness_mm * sampleRI
                        : decimal.Zero;
                    optCGTick_pulse = UseAFCreectedCGThickness(afRes)
                        ? AFCalcUtil.MmToPulse(sample.AFCorrectedCoverGlassThickness_mm * sampleRI)
                        : 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// True for single-peak mode, or for double-peak mode when IsBottomDetectAndPlusOffset is
        /// set; the AFPeaks(PeakInfo) constructor sets that flag to true.
        /// </summary>
        private static bool UseAFCreectedCGThickness(AFPeaks afRes)
        {
            bool result = false;

            if (afRes.PeakDetectionMode == EPeakDetectionMode.Double && afRes.IsBottomDetectAndPlusOffset == true)
            {
                result = true;
            }
            // 単一ピーク検出の場合も
            else if (afRes.PeakDetectionMode == EPeakDetectionMode.Single)
            {
                result = true;
            }

            return result;
        }


        /// <param name="observeOrign_pulse">観察原点のPulse単位</param>
        public static decimal CalculateObservOrigin(ObjectiveLens lens, SampleContainer sample, AFPeaks afRes, out int observeOrign_pulse)
        {
            // afRes and its MainResult must be non-null, since both are dereferenced.
            observeOrign_pulse = 0;

            int mainResult_pulse = 0;
            decimal optSampleTick_mm;
            optSampleTick_mm = default(decimal);
            int optSampleTick_pulse = 0;

            // 標準試料厚補正、試料厚さ補正
            CalculateOptSampleTick(lens, sample, afRes, out optSampleTick_mm, out optSampleTick_pulse);

            if (afRes.TergetSurface == ESurface.GlassLower && afRes.Pattern == EPattern.SecondPeakLost)
            {
                var msg =
                    "PeakDetectionMode=Double & TergetSurface=GlassLower & SecondPeakLost then detected 1 peak uses as Lower surface.";
                Provider.Current.WriteLog(new TraceLog() {Information = msg});
            }

            // Example: a main peak at 25000 pulses with a 340-pulse offset gives
            // observeOrign_pulse 25340, and the mm return adds the mm offset to PulseToMm(25000).
            mainResult_pulse = afRes.MainResult.P;

            // wave0のオートフォーカス値(mm)を計算 
            decimal observeOrign_mm = AFCalcUtil.PulseToMm(mainResult_pulse) + optSampleTick_mm;
            observeOrign_pulse = mainResult_pulse + optSampleTick_pulse;

            return observeOrign_mm;
        }


    }
}
