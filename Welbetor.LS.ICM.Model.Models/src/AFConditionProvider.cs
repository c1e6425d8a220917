/*
 * Decides which glass surface autofocus should look for, and how many reflection peaks to expect,
 * for a given sample container and objective lens. AFParamList and GetAutoFocusParameterOfLensFunc
 * are static and shared by all callers. Both are used without null checks, so they must be
 * assigned before GetPeakDetectLogic, IsAvailable or GetAutoFocusParameterOfLens runs.
 * GetPeakDetectLogic first asks the delegate for a peak count, built from GetBaseAFPeakNum,
 * IsLongRange and IsBottomDetect. It then picks the table row that matches immersion, sample kind
 * and that count. Finally it overrides the row's surface for bottom detection or for combinations
 * where autofocus is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models {

    public class AFConditionProvider {


        private static AutoFocusParameterList afParamList;
        public static AutoFocusParameterList AFParamList {
            get => afParamList;
            set => afParamList = value;
        }

        /// <summary>
        /// AF用変数作成
        /// </summary>
        static List<PeakSurfaceDetectLogic> PeakSurfaceDetectLogicTable = new List<PeakSurfaceDetectLogic>()
            {
                new PeakSurfaceDetectLogic() {
                    // Each combination of Sample, LensImmersion and PeakN must appear at most
                    // once, because the lookup uses SingleOrDefault, which throws on duplicates
                    // and returns null when nothing matches. The Slide with Oil row is marked
                    // Unable with zero peaks and sets no detection mode.
                    Sample = ESampleKindAs.Dish, LensImmersion = ImmersionType.Dry, Surface = ESurface.GlassUpper, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Dish, LensImmersion = ImmersionType.Dry, Surface = ESurface.GlassUpper, PeakN = 2, PeakDetectionMode = EPeakDetectionMode.Double
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Dish , LensImmersion = ImmersionType.Oil, Surface = ESurface.GlassUpper, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Dish, LensImmersion = ImmersionType.Glycerin, Surface = ESurface.GlassUpper, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Dish, LensImmersion = ImmersionType.Glycerin, Surface = ESurface.GlassUpper, PeakN = 2, PeakDetectionMode = EPeakDetectionMode.Double
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Dish, LensImmersion = ImmersionType.Silicone, Surface = ESurface.GlassUpper, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Slide, LensImmersion = ImmersionType.Dry, Surface = ESurface.GlassLower, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Slide, LensImmersion = ImmersionType.Oil, Surface = ESurface.Unable, PeakN = 0
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Slide, LensImmersion = ImmersionType.Glycerin, Surface = ESurface.GlassLower, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
                new PeakSurfaceDetectLogic() {
                    Sample = ESampleKindAs.Slide, LensImmersion = ImmersionType.Silicone, Surface = ESurface.GlassLower, PeakN = 1, PeakDetectionMode = EPeakDetectionMode.Single
                },
            };

        /// <summary>
        /// 強制変更用デリゲート
        /// </summary>
        internal static Func<ObjectiveLens, int, bool,bool, SampleContainer, AutoFocusPeakParameter> GetAutoFocusParameterOfLensFunc { get; set; }

        /// <summary>
        /// AFが実行可能か
        /// </summary>
        /// <param name="container"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        public static bool IsAvailable(SampleContainer container, ObjectiveLens lens) {
            // Because the result goes through GetPeakDetectLogic, a lens in the disable list or a
            // glass cover with an oil lens also yields false here.
            return GetPeakDetectLogic(container, lens).Surface != ESurface.Unable;
        }

        /// <summary>
        /// AF_FirstPeek_Detect_LowNAのチェック
        /// AF_FirstPeek_Detect_LowNAが存在しているならば、true
        /// </summary>
        /// <param name="lensName"></param>
        /// <returns></returns>
        private static bool CheckAFFirstPeekLowNADetectableMode(string lensName)
        {
            // This is an exact, case-sensitive match, unlike the case-insensitive comparison in
            // GetPeakDetectLogic.
            return (AFParamList.FirstPeekDetectableLensList != null && AFParamList.FirstPeekDetectableLensList.Contains(lensName));
        }

        /// <summary>
        /// 取得
        /// </summary>
        /// <param name="container"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        public static PeakSurfaceDetectLogic GetPeakDetectLogic(SampleContainer container, ObjectiveLens lens)
        {
            // The single | evaluates IsBottomDetect even when the lens name already matched. The
            // name comparison here ignores case.
            var isFirstPeekDetectableLens = ((AFParamList.FirstPeekDetectableLensList != null && AFParamList.FirstPeekDetectableLensList.Any(name => string.Compare(name, lens.ProductInformation.Name, true) == 0))
                                             | IsBottomDetect(container, lens)
            );

            // The peak count the delegate returns chooses the row. For example, a Dish with a Dry
            // lens and a returned PEAKNUM of 2 selects the Double detection row.
            var peakNumInfile = GetAutoFocusParameterOfLens(container, lens).PEAKNUM;
            var result = PeakSurfaceDetectLogicTable.SingleOrDefault(row => row.LensImmersion == lens.Immersion && row.Sample == KindOf(container) && row.PeakN == peakNumInfile);

            if (isFirstPeekDetectableLens == true && result.Surface == ESurface.GlassUpper)
            {
                // The row is cloned before it is changed so that the shared table entry stays
                // intact for later calls. Only GlassUpper rows are redirected to GlassLower; rows
                // that are already GlassLower or Unable are left as they are.
                result = (PeakSurfaceDetectLogic)result.Clone();
                result.Surface = ESurface.GlassLower;
            }


            // This check runs after the redirect, so disabling always wins. The disable-list match
            // is exact. The clone keeps the row's detection mode but sets the surface to Unable
            // and the peak count to 0.
            if ((AFParamList.AFDisableLensNameList != null && AFParamList.AFDisableLensNameList.ToList().Any(name => name == lens.ProductInformation.Name))
                 || (
                    (container.CoverGlassMaterial == MaterialType.Glass
                        && lens.Immersion == ImmersionType.Oil)))
            {
                result = (PeakSurfaceDetectLogic)result.Clone();
                result.Surface = ESurface.Unable;
                result.PeakN = 0;
            }
            return result;
        }

        /// <summary>
        /// PreparedSlideもDishも同じとして取り扱うのでそれように変換する
        /// </summary>
        /// <param name="sample"></param>
        /// <returns></returns>
        private static ESampleKindAs KindOf(SampleContainer sample)
        {
            var type = sample.GetType();
            // Dish, CoverGlassChamber and Microplate are all mapped to the Dish kind of the table.
            if (sample is Dish || sample is CoverGlassChamber || sample is Microplate)
            {
                return ESampleKindAs.Dish;
            }

            // A PreparedSlide with its cells at the bottom behaves like a dish. Every other
            // container, including a PreparedSlide with another cell position, falls through to
            // Slide.
            if(sample is PreparedSlide && (sample as PreparedSlide).CellPosition == ECellPosition.Bottom)
            {
                return ESampleKindAs.Dish;
            }

            return ESampleKindAs.Slide;
        }

        /// <summary>
        /// 底面検出モード利用か判定
        /// </summary>
        /// <param name="sampleContainer"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        public static bool IsBottomDetect(SampleContainer sampleContainer, ObjectiveLens lens)
        {
            var result = false;
            if(KindOf(sampleContainer) == ESampleKindAs.Dish)
            {
                // Only dish-kind containers can use bottom detection. It turns on when the lens is
                // in the first-peak list or when the container's flag is explicitly true; a null
                // flag counts as false.
                if (( CheckAFFirstPeekLowNADetectableMode(lens.ProductInformation.Name)
                    || (sampleContainer.IsBottomDetect.HasValue && sampleContainer.IsBottomDetect.Value)))
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns true for a bottom-cell PreparedSlide with any lens, or for a dish-family
        /// container with a Dry lens thicker than 0.3 mm. For example, a thickness of 0.3 gives
        /// false and 0.5 gives true.
        /// </summary>
        public static bool IsLongRange(SampleContainer sampleContainer, ObjectiveLens lens)
        {
            var result = false;
            if(sampleContainer is PreparedSlide && (sampleContainer as PreparedSlide).CellPosition == ECellPosition.Bottom)
            {
                result = true;
            }
            if (sampleContainer is Dish || sampleContainer is CoverGlassChamber || sampleContainer is Microplate)
            {
                if (lens.Immersion == ImmersionType.Dry &&  sampleContainer.SampleThickness_mm > 0.3M)
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// AF用パラメータを取得
        /// </summary>
        /// <param name="sampleContainer"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        public static AutoFocusPeakParameter GetAutoFocusParameterOfLens(SampleContainer sampleContainer, ObjectiveLens lens) {
            // The arguments follow the delegate's parameter order: lens, base peak count, long
            // range, bottom detect, container. If the delegate is unassigned, Invoke throws
            // NullReferenceException.
            return GetAutoFocusParameterOfLensFunc.Invoke(lens, GetBaseAFPeakNum(sampleContainer, lens), IsLongRange(sampleContainer, lens), IsBottomDetect(sampleContainer, lens), sampleContainer);
        }

        /// <summary>
        /// Depth50umでは2Peakを利用するがその確認
        /// </summary>
        /// <param name="sampleContainer"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        private static int GetBaseAFPeakNum(SampleContainer sampleContainer, ObjectiveLens lens) {
            // The result is 2 only when the container reports a second peak as detectable and the
            // lens is Dry or Glycerin; otherwise it is 1. For the Dish kind, the table has PeakN 2
            // rows for exactly those two immersions.
            return (sampleContainer.IsAF2ndPeekDetectable &&
                (lens.Immersion == ImmersionType.Dry || lens.Immersion == ImmersionType.Glycerin)) ? 2 : 1;
        }
    }
}
