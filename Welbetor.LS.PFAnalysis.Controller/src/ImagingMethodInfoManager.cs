/*
 * Provides static entry points for imaging-method definitions and classifier defaults, mostly
 * passing calls straight to ImageAnalyzingInformation. Method-definition lookups call
 * ImagingMethodInfoGenerator.Generate on every call rather than keeping a list here.
 * GetValueDataInfo is the one instance member; it resolves a parameter's value information by
 * method name and parameter name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
  public class ImagingMethodInfoManager
  {
    public static System.Collections.Generic.Dictionary<string, ImagingMethodInfo> MethodInfoDic => ImageAnalyzingInformation.MethodInfoDic;

    public object GetValueDataInfo(string methodName, IValueData iValueData)
    {
      var methodInfos = ImagingMethodInfoGenerator.Generate();
      return ImagingMethodInfoManager.GetMatchedMethod(methodName, iValueData, methodInfos);
    }
    /// <summary>
    /// This flattens the parameter entries of the methods with the given name and keeps those whose
    /// ParametaName matches the value data's name, then returns the first one's ValueInfo. The
    /// query is lazy, so Count and First each enumerate it. When nothing matches, it throws
    /// ArgumentOutOfRangeException with the text "method.parameter is not found".
    /// </summary>
    private static object GetMatchedMethod(string methodName, IValueData iValueData, IEnumerable<ImagingMethodInfo> imagingMethodInfos)
    {
      var paramValueAndInfos = from a in imagingMethodInfos.Where(a => {
        return a.MethodName == methodName;
      })
                               from pl in a.ParamValueAndInfos
                               select new { method = a, pl }
                                   into pva
                                   where pva.pl.ParametaName == iValueData.Name
                                   select (object)pva.pl.ValueInfo;

      if (paramValueAndInfos.Count() == 0) throw new ArgumentOutOfRangeException(methodName + "." + iValueData.Name + " is not found.");

      return paramValueAndInfos.First();
    }


    public static IEnumerable<ImagingMethodInfo> GetImagingMethodInfoDefines()
    {
      return ImagingMethodInfoGenerator.Generate();
    }

    public static ImagingMethodInfo GetImagingMethodInfo(string methodName)
    {
      // SingleOrDefault returns null when no method has this name and throws when more than one
      // does.
      return ImagingMethodInfoGenerator.Generate().SingleOrDefault(met => met.MethodName == methodName);
    }

    public static ImagingAlgorithm GetDefaultClassifierAlgorithm(string objName, int ch, ClassifierType name, AlgorithmType type, string referenceRegion1, string referenceRegion2, ZTargetEnum zTarget)
    {
      return ImageAnalyzingInformation.GetDefaultClassifierAlgorithm(objName, ch, name, type, referenceRegion1, referenceRegion2,zTarget);
    }

    public static ImagingAlgorithm ConvertAdvanceMethod(string objName, int ch, ClassifierType name, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
    {
      return ImageAnalyzingInformation.ConvertAdvanceMethod(objName, ch, name, basicAlgorithm, convertDic);
    }

    public static void ConvertOutputObjectName(ObjectDetectSettingList listObjectDetectSetting, Dictionary<string, string> convertDic)
    {
      ImageAnalyzingInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
    }

    /// <summary>
    /// Provide minimum necessary reference area number for each classifier method.
    /// </summary>
    public static int GetMinimumReferenceRegionNumber(ClassifierType classifierName)
    {
      return ImageAnalyzingInformation.GetMinimumReferenceRegionNumber(classifierName);
    }

    public static bool IsDeepLearningMethod(ImagingMethod method)
    {
      return ImageAnalyzingInformation.IsDeepLearningMethod(method);
    }
  }
}
