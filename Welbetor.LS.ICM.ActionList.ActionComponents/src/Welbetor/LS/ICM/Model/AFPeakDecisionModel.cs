/*
 * Holds autofocus peak settings (lens magnification, cover glass thickness, immersion and two
 * surface pulse numbers), together with a peak record and a list of marker types.
 */
using Mac.ImageProcess.Mathematics;
using System.Collections.Generic;



namespace Welbetor.LS.ICM.Model
{
    public class AFPeakDecisionModel
    {
        /// <summary>Lens magnification</summary>
        public int LensMagnification { get; set; }

        /// <summary>coverrglass</summary>
        public decimal CoverGlassThick { get; set; }

        /// <summary>ImmersionOil</summary>
        public EAFImmersion Immersion { get; set; }


        /// <summary>
        /// データ解析
        /// </summary>
        /// <param name="peak"></param>
        /// <returns></returns>
        public ReliabilityStatus AddPeak(Peak peak)
        {
           // The peak argument is not read, so every call, null included, returns Sure.
           return ReliabilityStatus.Sure;
        }

        /// <summary>
        /// カバーガラス＋液滴上面 パルス番号
        /// </summary>
        public int GlassTopsurface { get; set; }

        /// <summary>
        /// カバーガラス＋液滴底面 パルス番号
        /// </summary>
        public int GlassBottomsurface { get; set; }

    }

    public class Peak
    {
        /// <summary>
        /// パルス
        /// </summary>
        public int Pulse { get; set; }

        /// <summary>
        /// 輝度合計
        /// </summary>
        public int Intensity { get; set; }


    }
    /// <summary>
    /// Keeps a private list of one PeakLarge, one CoverGlass and one PeakMiddle instance, in that
    /// order, and nothing outside the class can reach it.
    /// </summary>
    public class Pattern
    {
        //一つのパターン登録

        // パターンをどんどん追加していく
        List<object> ptrern = new List<object>(){
            new PeakLarge(),//液滴コンテンツ
            new CoverGlass(),//カバーガラス
            new PeakMiddle()//液滴底面　
        };
    }

    /// <summary>
    /// Has no members beyond an empty constructor, like CoverGlass and PeakMiddle below.
    /// </summary>
    public class PeakLarge
    {
        public PeakLarge()
        {

        }
    }

    public class CoverGlass
    {
        public CoverGlass()
        {

        }
    }

    public class PeakMiddle
    {
        public PeakMiddle()
        {

        }
    }
}
