/*
 * Holds fixed refractive index values as decimals and maps an objective's immersion type to the
 * index of its medium.
 */
using Welbetor.LS.PFData.CQ1Model;
using Welbetor.LS.PFData.CV7_8kModel;

namespace Welbetor.LS.PFData.MetaData
{ 
        #region 数値

    /// <summary>
    /// 屈折率の定義
    /// </summary>
    internal class RefractiveIndexes {
        /// <summary>
        /// 空気の屈折率の値
        /// </summary>
        public static readonly decimal Air = 1.00M;
        /// <summary>
        /// 水の屈折率の値
        /// </summary>
        public static readonly decimal Water = 1.33M;
        public static readonly decimal SiliconeOil = 1.40M;
        public static readonly decimal Glycerin = 1.47M;
        /// <summary>
        /// Immersion oil and glass share the same value, 1.515.
        /// </summary>
        public static readonly decimal ImmersionOil = 1.515M;
        public static readonly decimal Glass = 1.515M;
        public static readonly decimal Polystylene = 1.59M;

        /// <summary>
        /// Dry, Oil, Silicone, Glycerin and Water each map to their medium. Any other ImmersionType
        /// value falls through the default case to Air, the same result as Dry.
        /// </summary>
        public static decimal GetImmersionRefractiveIndex(ImmersionType i)
        {
            switch (i)
            {
                case ImmersionType.Dry:
                    return Air;
                case ImmersionType.Oil:
                    return ImmersionOil;
                case ImmersionType.Silicone:
                    return SiliconeOil;
                case ImmersionType.Glycerin:
                    return Glycerin;
                case ImmersionType.Water:
                    return Water;
                default:
                    break;
            }
            return Air;
        }
    }
    #endregion
}
