/*
 * Holds fixed refractive indexes for common optical media and maps each immersion type to the
 * index of its medium, with air as the fallback.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData
{
    public class RefractiveIndexes
    {
        public static readonly decimal Air = 1.00m;
        public static readonly decimal Water = 1.33m;
        public static readonly decimal SiliconeOil = 1.40m;
        public static readonly decimal Glycerin = 1.47m;
        public static readonly decimal ImmersionOil = 1.515m;
        /// <summary>
        /// Same 1.515 value as ImmersionOil, so the two cannot be told apart when compared by
        /// value.
        /// </summary>
        public static readonly decimal Glass = 1.515m;
        public static readonly decimal Polystylene = 1.59m;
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
                // Any value not matched above, including an integer cast to ImmersionType that
                // matches none of its members, yields air's 1.00, the same as Dry.
                default:
                    return Air;
            }
        }
    }
}
