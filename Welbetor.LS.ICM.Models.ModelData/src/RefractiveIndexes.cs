/*
 * Holds fixed refractive index values for common media and maps an immersion type to the index of
 * its medium. GetImmersionRefractiveIndex returns one of the static fields for each enum case. Oil
 * immersion and glass share the value 1.515.
 */
namespace Welbetor.LS.ICM.Models.ModelData
{
    public class RefractiveIndexes
    {
        public static readonly decimal Air = 1.00M;

        public static readonly decimal Water = 1.33M;

        public static readonly decimal SiliconeOil = 1.40M;

        public static readonly decimal Glycerin = 1.47M;

        public static readonly decimal ImmersionOil = 1.515M;

        public static readonly decimal Glass = 1.515M;

        public static readonly decimal Polystylene = 1.59M;

        public static decimal GetImmersionRefractiveIndex(Schema.ImmersionType i)
        {
            switch (i)
            {
                case Schema.ImmersionType.Dry:
                    return Air;
                case Schema.ImmersionType.Oil:
                    return ImmersionOil;
                case Schema.ImmersionType.Silicone:
                    return SiliconeOil;
                case Schema.ImmersionType.Glycerin:
                    return Glycerin;
                case Schema.ImmersionType.Water:
                    return Water;
                // Any immersion type not listed, including an integer outside the enum, falls back
                // to the air index 1.00, the same as Dry.
                default:
                    return Air;
            }
        }
    }
}
