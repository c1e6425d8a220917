/*
 * Provides two MethodType extension methods, AsBase and UsesLamp. It also defines
 * FeatureValueType: the TypeEnum feature kinds, numbered 0 to 15, and a SortedList mapping each
 * kind to its member name.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public static class EnumsOfImagingExtensions
    {
        /// <summary>
        /// Only CEBrightField changes, mapping to BrightField. Every other method type is returned
        /// as it is.
        /// </summary>
        public static MethodType AsBase(this MethodType type)
        {
            return (type == MethodType.CEBrightField ? MethodType.BrightField : type);
        }

        /// <summary>
        /// CEBrightField is listed directly, so UsesLamp gives the same answer before and after
        /// AsBase.
        /// </summary>
        public static bool UsesLamp(this MethodType type)
        {
            return type == MethodType.BrightField || type == MethodType.PhaseContrast || type == MethodType.CEBrightField;
        }
    }

    public static class FeatureValueType
    {
        /// <summary>
        /// The values are explicit and contiguous from 0 to 15. Reordering the members does not
        /// change their numbers, but renaming one changes the text in TypeDic.
        /// </summary>
        public enum TypeEnum
        {
            /// <summary>面積または体積</summary>
            AreaOrVolume = 0,

            /// <summary>重心</summary>
            Centroid = 1,

            /// <summary>最小,最大座標</summary>
            MinMaxPoints = 2,

            /// <summary>直径</summary>
            Diameter = 3,

            /// <summary>輪郭長さまたは表面積</summary>
            ContlengthOrSurfacearea = 4,

            /// <summary>円形度または球形度</summary>
            CircularityOrSphericity = 5,

            /// <summary>強度</summary>
            Intensity = 6,
            /// <summary>
            /// Midline and Woundrect have no description. Their names are stored as they stand.
            /// </summary>
            Midline = 7,
            Woundrect = 8,

            // The features the instrument model (044) gives its default feature setting: the
            // detection result and the raw optical value statistics.
            DetectResult = 9,
            RawOpticalValueMin = 10,
            RawOpticalValueMax = 11,
            RawOpticalValueMean = 12,
            RawOpticalValueStdDev = 13,
            RawOpticalValueMedian = 14,
            RawOpticalValueMode = 15,
        }

        /// <summary>
        /// SortedList keeps entries ordered by numeric enum value, 0 through 15. Each value is the
        /// member's name. A repeated key would throw during type initialization.
        /// </summary>
        public static readonly System.Collections.Generic.SortedList<TypeEnum, string> TypeDic
            = new System.Collections.Generic.SortedList<TypeEnum, string>
                {
                    { TypeEnum.AreaOrVolume,            TypeEnum.AreaOrVolume.ToString()},
                    { TypeEnum.Centroid,                TypeEnum.Centroid.ToString()},
                    { TypeEnum.MinMaxPoints,            TypeEnum.MinMaxPoints.ToString()},
                    { TypeEnum.Diameter,    TypeEnum.Diameter.ToString()},
                    { TypeEnum.ContlengthOrSurfacearea, TypeEnum.ContlengthOrSurfacearea.ToString()},
                    { TypeEnum.CircularityOrSphericity, TypeEnum.CircularityOrSphericity.ToString()},
                    { TypeEnum.Intensity,               TypeEnum.Intensity.ToString()},
                    { TypeEnum.Midline,                 TypeEnum.Midline.ToString()},
                    { TypeEnum.Woundrect,               TypeEnum.Woundrect.ToString()},
                    { TypeEnum.DetectResult,            TypeEnum.DetectResult.ToString()},
                    { TypeEnum.RawOpticalValueMin,      TypeEnum.RawOpticalValueMin.ToString()},
                    { TypeEnum.RawOpticalValueMax,      TypeEnum.RawOpticalValueMax.ToString()},
                    { TypeEnum.RawOpticalValueMean,     TypeEnum.RawOpticalValueMean.ToString()},
                    { TypeEnum.RawOpticalValueStdDev,   TypeEnum.RawOpticalValueStdDev.ToString()},
                    { TypeEnum.RawOpticalValueMedian,   TypeEnum.RawOpticalValueMedian.ToString()},
                    { TypeEnum.RawOpticalValueMode,     TypeEnum.RawOpticalValueMode.ToString()},
                };
    }
}
