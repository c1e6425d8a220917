/*
 * Encodes imaging method and emission filter settings as integer IDs and display names, and builds
 * affine correction matrices for a channel. GetAffineParameter combines the method ID, the
 * emission ID and the lens name to look up a channel's parameter. GetAffineMatrix turns an enabled
 * parameter into its binning matrices plus an image-shift translation. That shift is measured
 * relative to the base parameter that GetBaseAffineParameter finds. The IDs are packed in decimal,
 * so GetEmissionInfo(int) can split an emission ID back into filter wheel index and position.
 */
using Correction;
using Welbetor.LS.ICM.Models.ModelData.Schema;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Model.Models
{
    public static class GeometryParameterUtil
    {
        /// <summary>
        /// Packs splitter ID, confocal-path flag and method into one integer: splitter 1 with CSU
        /// on and a method whose enum value is 3 gives 1*10000 + 1*1000 + 3 = 11003. The name is
        /// "splitter_method", with "(Confocal Path)" appended when
        /// Channel.IsConfocalPathWithLampMethod holds.
        /// </summary>
        public static Tuple<int, string> GetMethodInfo(MethodType method, int imageSpliterID, bool useCSU)
        {            
            var usePathPart = useCSU ? 1 : 0;
            var methodInt = imageSpliterID * 10000 + usePathPart * 1000 + (int)method;
            var methodName = string.Format("{0}_{1}", imageSpliterID, method);
            if (Channel.IsConfocalPathWithLampMethod(method, useCSU))
            {
                methodName += "(Confocal Path)";
            }
            return new Tuple<int, string>(methodInt, methodName);
        }
        
        public static Tuple<int, string> GetEmissionInfo(EmissionFilter filter)
        {
            // Example: wheel index 2 and position 5 give 2005 and the name "2_<filter name>(5)".
            var filterInt = filter.FilterWheelIndex * 1000 + filter.FilterWheelPosition;
            var filterName = string.Format("{0}_{1}({2})", filter.FilterWheelIndex, filter.Name, filter.FilterWheelPosition);
            return new Tuple<int, string>(filterInt, filterName);
        }
        /// <summary>
        /// Reverses the emission packing, so 2005 splits into (2, 5); the round trip holds only
        /// while positions stay below 1000.
        /// </summary>
        public static Tuple<int, int> GetEmissionInfo(int affineParamFilterID)
        {
            var index = affineParamFilterID / 1000;
            var position = affineParamFilterID % 1000;
            return new Tuple<int, int>(index, position);
        }

        public static AffineParameter GetAffineParameter(GeometryParameter geometry, Channel ch, ObjectiveLens lens)
        {
            // Channel lookups always use splitter ID 1.
            var method = GetMethodInfo(ch.Method, 1, ch.UseCSU);
            var filter = GetEmissionInfo(ch.Emission.Target);
            return geometry.GetAffineParameter(method.Item1, FlatFieldCorrection.GetLensName(lens), filter.Item2);
        }

        /// <summary>
        /// Returns null when the parameter is missing or disabled; otherwise it returns the
        /// parameter's binning matrices with a translation matrix appended last. The callbacks map
        /// a filter wheel index to that wheel's image shift.
        /// </summary>
        public static List<double[,]> GetAffineMatrix(
            GeometryParameter geometryParameter, 
            AffineParameter parameter,
            int binning,
            Func<int, int> getImageShiftX,
            Func<int, int> getImageShiftY)
        {
            List<double[,]> matrix = null;
            if (parameter != null && parameter.Use)
            {
                matrix = parameter.GetBinningMatrix(binning);

                var filter = GetEmissionInfo(parameter.FilterID);
                int shiftX = getImageShiftX(filter.Item1);
                int shiftY = getImageShiftY(filter.Item1);

                // The shift is relative: the base parameter's wheel shift is subtracted, so a
                // shift of 10 for this wheel and 4 for the base wheel leaves 6.
                var baseParameter = GetBaseAffineParameter(geometryParameter, parameter);
                if (baseParameter != null)
                {
                    var baseFilter = GetEmissionInfo(baseParameter.FilterID);
                    shiftX -= getImageShiftX(baseFilter.Item1);
                    shiftY -= getImageShiftY(baseFilter.Item1);
                }


                // Both operands are int, so scaling the shift to the binned image truncates: 6 / 2
                // gives 3 and 5 / 2 gives 2.
                var shiftMatrix = new double[,]
                {
                                {1, 0, shiftX / binning },
                                {0, 1, shiftY / binning },
                                {0, 0, 1 },
                };
                matrix.Add(shiftMatrix);
            }

            return matrix;
        }

        /// <summary>
        /// The base is the first disabled parameter with the same method ID and objective; the
        /// result is null when none exists or either input is null.
        /// </summary>
        public static AffineParameter GetBaseAffineParameter(GeometryParameter geometry, AffineParameter parameter)
        {
            if(geometry == null || parameter == null)
            {
                return null;
            }

            var baseAffine = geometry.AffineParameterList
                .Where(param => !param.Use)
                .Where(param => param.MethodID == parameter.MethodID)
                .Where(param => param.Objective == parameter.Objective)
                .FirstOrDefault();

            return baseAffine;
        }
    }
}
