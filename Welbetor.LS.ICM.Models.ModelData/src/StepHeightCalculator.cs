// Written for the build (no part holds it): ZSetting.StepHeight_um and the analysis list maker call it.
namespace Welbetor.LS.ICM.Models.ModelData
{
    /// <summary>
    /// Zスライスのステップ高さの計算
    /// </summary>
    public static class StepHeightCalculator
    {
        /// <summary>
        /// range を slices 枚で等分したときのスライス間の高さ（例: 20μm, 5枚 → 5μm）。1枚以下は0。
        /// </summary>
        public static decimal CalcStepHeight_um(decimal range, int slices)
        {
            return slices > 1 ? range / (slices - 1) : 0m;
        }
    }
}
