/*
 * Runs surface detection over peaks read from hardware by peak number, picks a single- or
 * double-peak strategy from the logic's mode, and packages the outcome as AFPeaks. Process reads
 * peak 1 first, and a zero position ends as SampleLost. Both strategies then query peaks 2 upward,
 * stop at the first peak with zero position or intensity, and keep only peaks at or above
 * SmallPeakThresh. The expected cover glass thickness in pulses, from the caller or from sample
 * thickness over refractive index, bounds the gap sought in double mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AFSurfaceDetectionProcess : AFSurfaceDetection
    {

        public AFPeaks Process(PeakSurfaceDetectLogic logic, ObjectiveLens lens, SampleContainer sample, int? ext_cgOptThick_pulse = null, bool useMaxDistFilter = true)
        {
            //未発見
            PeakInfo firstPk = this.QueryPeakInfo(1);
            // A zero position for peak 1 means nothing was detected; the result keeps the target
            // surface but sets ResultSurface to Unable.
            if (firstPk.P == 0)
            {
                return new AFPeaks(firstPk)
                {
                    TergetSurface = logic.Surface,
                    ResultSurface = ESurface.Unable,
                    Pattern = EPattern.SampleLost,
                    PeakDetectionMode = logic.PeakDetectionMode
                };
            }

            // 厚さ補正を外部から受け取った場合はそちらを使用
            int cgOptThick_pulse = ext_cgOptThick_pulse ?? AFCalcUtil.MmToPulse(sample.SampleThickness_mm / AFCalcUtil.GetRefractiveIndex(sample));

            // Any mode other than Double, including unexpected values, uses single-peak detection.
            switch (logic.PeakDetectionMode)
            {
                case EPeakDetectionMode.Single:
                    return SingleSurfaceDetection(logic, firstPk, cgOptThick_pulse, AFCalcUtil.GetRefractiveIndex(sample));
                case EPeakDetectionMode.Double:
                    return DubleSurfaceDetection(logic, firstPk, cgOptThick_pulse, useMaxDistFilter);
                default:
                    return SingleSurfaceDetection(logic, firstPk, cgOptThick_pulse, AFCalcUtil.GetRefractiveIndex(sample));
            }
        }


        /// <summary>
        /// カバーガラスの上面下面ピーク検出の強ピーク閾値.
        /// </summary>
        public int LargePeakThresh { get { return this.largePeakThresh; } set { this.largePeakThresh = value; } }

        /// <summary>
        /// 弱ピークでもカバーガラス下面検出ピークになる閾値.
        /// </summary>
        public int SmallPeakThresh { get { return this.smallPeakThresh; } set { this.smallPeakThresh = value; } }

        /// <summary>
        /// 強ピークが2つ以上続けば、カバーガラスの下面に達しているとして、下面と上面のインデックスを求める。
        /// </summary>
        public double GlassThickRatioToDetectDoublePeak { get { return this.glassThickRatioToDetectDoublePeak; } set { this.glassThickRatioToDetectDoublePeak = value; } }

        #region SurfaceDetection Method

        /// <summary>
        /// Looks for the lower and upper cover glass surfaces. It returns as soon as any collected
        /// peak lies farther than minDist and closer than maxDist above the lowest-positioned peak,
        /// and takes the strongest such peak as the upper surface.
        /// </summary>
        private AFPeaks DubleSurfaceDetection(PeakSurfaceDetectLogic logic, PeakInfo fstPk, int cgOptThick_pulse, bool useMaxDistFilter)
        {
            // 最初のピークをはじめのデータとして追加
            var peaks = new List<PeakInfo> { fstPk };
            var result = EPattern.Fine;
            // Peak numbers 2 up to peakNumMax - 1 are queried, which is 2 to 9 with the default of
            // 10.
            for (int n = 2; n < this.peakNumMax; n++)
            {
                var pk = QueryPeakInfo(n);
                if (pk.I == 0 || pk.P == 0)
                {
                    // AFできなかった状態
                    break;
                }

                if (pk.I >= SmallPeakThresh)
                {
                    // 一定以上の大きさがあれば追加
                    peaks.Add(pk);

                    // 位置に基づいて並べ替え
                    peaks.Sort((x, y) => x.P - y.P);

                    // 最も若い位置のPeak
                    var low = peaks.First();

                    // 表面と下面の間隔がカバーガラス厚さ最小値より小さくなったら除外
                    var minDist = (int)(cgOptThick_pulse * this.GlassThickRatioToDetectDoublePeak);
                    // よくわからないが遠すぎる２つ目を除外する
                    var maxDist = useMaxDistFilter ? cgOptThick_pulse * 2 : int.MaxValue;
                    // Example: cgOptThick_pulse 340 with ratio 0.5 gives minDist 170 and maxDist
                    // 680. A peak 300 pulses above the lowest qualifies, while the lowest itself,
                    // at distance 0, never does.
                    var secondPek = from pki in
                                        (from pk1 in peaks
                                         select new { pk = pk1, distance = pk1.P - low.P })
                                    where pki.distance > minDist && pki.distance < maxDist
                                    orderby pki.pk.I descending
                                    select pki.pk;


                    // Suffient number of peak was found
                    if (secondPek.Count() >= 1)
                    {
                        // LowSN is flagged only when every collected peak, including the first, is
                        // below LargePeakThresh, and the pair is still returned.
                        var secondPeak = secondPek.First();

                        // 小さなピークの数に関わらず強度が小さい
                        // ピークのスケールが小さいとき、ピークとして拾わないことがある。
                        if (peaks.All(peak => peak.I < LargePeakThresh))
                        {
                            // すべて閾値以下、Low S/N
                            result = EPattern.LowSN;
                        }

                        // The main result is the upper peak when the upper surface was targeted,
                        // otherwise the lowest peak.
                        return new AFPeaks(logic.Surface == ESurface.GlassUpper ? secondPeak : low)
                        {
                            CoverLower = low,
                            CoverUpper = secondPeak,
                            Pattern = result,
                            TergetSurface = logic.Surface,
                            ResultSurface = logic.Surface,
                            PeakDetectionMode = logic.PeakDetectionMode
                        };
                    }
                }
            }



            //下面から２回目のピークが見つからなかった
            result = EPattern.SecondPeakLost;
            // Reached when no pair qualified; peaks.First() is the lowest-positioned collected
            // peak, or the first peak if none was added.
            return new AFPeaks(peaks.First())
            {
                Pattern = result,
                TergetSurface = logic.Surface,
                ResultSurface = ESurface.Unable,
                PeakDetectionMode = logic.PeakDetectionMode
            };
        }

        #endregion



        #region パラメータ

        /// <summary>
        /// シングルレンズモードのときの補正検出のための別ピーク検出閾値
        /// </summary>
        public int DividedPeakThresh { get { return dividedPeakThresh; } set { this.dividedPeakThresh = value; } }

        /// <summary>
        /// 補正検出の検出区間 [　区間全体にあるピーク、Glass厚 ＞　補正検出区間] ；
        /// 　区間全体にあるピークを2つ以上見つけたら上面・下面
        /// </summary>
        public decimal DividedPeakSearchRange_um { get { return this.dividedPeakSearchRange_um; } set { this.dividedPeakSearchRange_um = value; } }

        #endregion

        #region SurfaceDetection Method

        /// <summary>
        /// Normally returns the first peak, but switches to a later peak marked Divide when that
        /// peak shows the first waveform has split.
        /// </summary>
        private AFPeaks SingleSurfaceDetection(PeakSurfaceDetectLogic logic, PeakInfo fstPk, int cgOptThick_pulse, decimal refractiveIndex)
        {
            // 最初のピークをはじめのデータとして追加
            var peaks = new List<PeakInfo> { fstPk };
            var result = EPattern.Fine;
            if (fstPk.I < LargePeakThresh)
            {
                // １ピーク目が閾値より小さい
                result = EPattern.LowSN;
            }

            // The µm range is divided by the refractive index before conversion; with the default
            // 30 µm and an index of 1.5 this becomes UmToPulse(20).
            int dividedPkSearchRange_pulse = AFCalcUtil.UmToPulse(DividedPeakSearchRange_um / refractiveIndex);

            for (int n = 2; n < peakNumMax; n++)
            {
                var pk = QueryPeakInfo(n);
                if (pk.I == 0 || pk.P == 0)
                {
                    // AFできなかった状態
                    break;
                }

                if (pk.I >= SmallPeakThresh)
                {
                    // 一定以上の大きさがあれば追加
                    peaks.Add(pk);

                    // 位置に基づいて並べ替え
                    peaks.Sort((x, y) => x.P - y.P);

                    // dPos is positive only when the new peak sits at a lower position than the
                    // first peak.
                    var dPos = fstPk.P - pk.P;
                    var imax = peaks.Max(pi => pi.I);
                    var iRatio = (double)pk.I / imax;

                    // 強度比が0.3以上で別の波が閾値を超えたときも分割したとみなします。
                    if (dPos > 0 && dPos < dividedPkSearchRange_pulse && pk.I >= this.DividedPeakThresh && iRatio >= 0.3)
                    {
                        // Example: a first peak at 25000 and a new peak at 24980 with intensity
                        // 5000, against a maximum of 10000, give dPos 20 and ratio 0.5. Divide
                        // follows if 20 is within the search range and 5000 reaches
                        // DividedPeakThresh.
                        result = EPattern.Divide;
                        return MakeSinglePeakPattern(logic.Surface, result, pk);
                    }
                }
            }
            return MakeSinglePeakPattern(logic.Surface, result, fstPk);
        }

        /// <summary>
        /// Stores the peak as CoverUpper for the upper surface and as CoverLower for any other
        /// target, and always records the mode as Single.
        /// </summary>
        private static AFPeaks MakeSinglePeakPattern(ESurface tergetSurface, EPattern pattern, PeakInfo pk)
        {
            var p = new AFPeaks(pk)
            {
                TergetSurface = tergetSurface,
                ResultSurface = tergetSurface,
                Pattern = pattern,
                PeakDetectionMode = EPeakDetectionMode.Single,
            };

            switch (tergetSurface)
            {
                case ESurface.GlassUpper:
                    p.CoverUpper = pk;
                    break;
                case ESurface.GlassLower:
                default:
                    p.CoverLower = pk;
                    break;
            }

            return p;
        }
        #endregion

        #region メンバ変数

        private int largePeakThresh = 6000;

        private int smallPeakThresh = 400;

        /// <summary>
        /// peakNumMax has no property; both loops query only peak numbers below it.
        /// </summary>
        private int peakNumMax = 10;

        private double glassThickRatioToDetectDoublePeak = 0.5;

        private int dividedPeakThresh = 4000;

        private decimal dividedPeakSearchRange_um = 30;

        #endregion

    }
}
