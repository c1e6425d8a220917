/*
 * Looks up imaging method definitions by method name and finds the value info behind one parameter
 * of a method. Each lookup calls ImagingMethodInfoGenerator.Generate again and filters its result,
 * while MethodInfoDic reads the dictionary held by ImageAnalyzingInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Analysis.Data.Feature;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Primitive;


namespace Welbetor.LS.ICM.Model.Models.Analysis
{
    public class ImagingMethodInfoProvider
    {

        public static Dictionary<string, ImagingMethodInfo> MethodInfoDic { get => ImageAnalyzingInformation.MethodInfoDic ; }

        private static object GetMatchedMethod(string methodName, IValueData iValueData, IEnumerable<ImagingMethodInfo> imagingMethodInfos1)
        {
            // Flattens each method with a matching name into its parameters and keeps those whose
            // name equals iValueData.Name. It returns the first ValueInfo, and no match throws
            // ArgumentOutOfRangeException.
            var infos = imagingMethodInfos1.
                Where(a => a.MethodName == methodName).
                SelectMany(a => a.ParamValueAndInfos, (a, pl) => new { a, pl }).
                Where(a => a.pl.ParametaName == iValueData.Name).
                Select(a => (object)a.pl.ValueInfo);
            if(infos.Count() == 0)
            {
                throw new ArgumentOutOfRangeException(methodName +"."+ iValueData.Name + Resources.COMMON_ERR_IsNotFound);
            }
            return infos.First();

        }

        public static IEnumerable<ImagingMethodInfo> GetImagingMethodInfoDefines()
        {
            return ImagingMethodInfoGenerator.Generate();
        }

        /// <summary>
        /// Instance entry point to the static lookup; it uses no instance state.
        /// </summary>
        public object GetValueDataInfo(string methodName, IValueData iValueData)
        {
            var imagingMethodInfos1 = ImagingMethodInfoGenerator.Generate();
            return GetMatchedMethod(methodName, iValueData, imagingMethodInfos1);
        }

        public static ImagingMethodInfo GetImagingMethodInfo(string methodName)
        {
            var imagingMethodInfos1 = ImagingMethodInfoGenerator.Generate();
            // Returns null when no method has the name and throws if several do.
            return imagingMethodInfos1.SingleOrDefault(
                    met => met.MethodName == methodName
                );
        }

    }
}
