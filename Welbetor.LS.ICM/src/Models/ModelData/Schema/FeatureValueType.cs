/*
 * Lists the kinds of feature values and pairs each kind with its own member name as text.
 */
using System.Collections.Generic;
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public static class FeatureValueType
    {
        public enum TypeEnum
        {
            AreaOrVolume = 0,
            Centroid,
            MinMaxPoints,
            Diameter,
            ContlengthOrSurfacearea,
            CircularityOrSphericity,
            Intensity,
        }
        /// <summary>
        /// SortedList orders the keys by enum value, from 0 for AreaOrVolume up to 6 for Intensity,
        /// so iteration follows that order. Each value is just the key's ToString, for example
        /// Centroid maps to "Centroid".
        /// </summary>
        public static readonly SortedList<TypeEnum, string> TypeDic = new SortedList<TypeEnum, string>{ {TypeEnum.AreaOrVolume,TypeEnum.AreaOrVolume.ToString() },
                                                            { TypeEnum.Centroid,TypeEnum.Centroid.ToString() },
                                                            { TypeEnum.MinMaxPoints,TypeEnum.MinMaxPoints.ToString() },
                                                            { TypeEnum.Diameter,TypeEnum.Diameter.ToString() },
                                                            { TypeEnum.ContlengthOrSurfacearea,TypeEnum.ContlengthOrSurfacearea.ToString() },
                                                            { TypeEnum.CircularityOrSphericity,TypeEnum.CircularityOrSphericity.ToString() },
                                                            { TypeEnum.Intensity,TypeEnum.Intensity.ToString() }};
    }
}
