/*
 * Routes imaging-algorithm requests to a per-classifier entry looked up by ClassifierType in the
 * static classifierInformationDic. That entry produces the default Step1 (basic) or Step2
 * (advanced) algorithm and converts a Step1 algorithm for Step2 using a name-conversion
 * dictionary. The file also decides whether an ImagingMethod counts as machine learning or deep
 * learning by reading its method type and parameter list against the static name lists. Every
 * indexer lookup here throws KeyNotFoundException for a classifier absent from the dictionary, so
 * HasClassifierInformation can be checked first.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// メソッド情報
    /// </summary>
    public static partial class ImageAnalyzingInformation
    {
        #region 基本イメージング・アルゴリズム生成用メソッド

        /// <summary>
        /// Step1に記載の基本アルゴリズムを応募範囲の情報より求め、出力する
        /// </summary>
        /// <param name="name">対象Classifier名</param>
        /// <param name="type">WDで表示するタブの情報</param>
        /// <returns>既定値のイメージング・アルゴリズム</returns>
        public static ImagingAlgorithm GetDefaultClassifierAlgorithm(string objName, int ch, ClassifierType name, AlgorithmType type, string referenceRegion1, string referenceRegion2, ZTargetEnum zTarget)
        {
            // Any AlgorithmType other than Basic falls through to the advanced default, and only
            // that path receives the channel number ch.
            if (type == AlgorithmType.Basic)
            {
                return classifierInformationDic[name].GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);
            }
            else
            {
                return classifierInformationDic[name].GetDefaultAdvanceAlgorithm(objName, ch, zTarget, referenceRegion1, referenceRegion2);
            }
        }

        /// <summary>
        /// 入力内容をStep2用の内容に変換したものを出力する
        /// </summary>
        /// <param name="name">対象Classifier名</param>
        /// <param name="basicAlgorithm">入力元，Step1に記載のイメージング・アルゴリズム</param>
        /// <returns>出力用イメージング・アルゴリズム</returns>
        public static ImagingAlgorithm ConvertAdvanceMethod(string objName, int ch, ClassifierType name, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            // The conversion is delegated to the classifier's entry, which gets the object name,
            // channel and convertDic together with the Step1 algorithm; an unknown classifier
            // throws here.
            return classifierInformationDic[name].
                ConvertAdvanceAlgorithm(objName, ch, basicAlgorithm, convertDic);
        }

        #endregion

        /// <summary>
        /// 出力対象Object名を入力内容をStep2用の内容に変換したものを登録する
        /// </summary>
        /// <param name="listObjectDetectSetting">入力元，Step1からStep2へ移行したリストを返す</param>
        public static void ConvertOutputObjectName(ObjectDetectSettingList listObjectDetectSetting, Dictionary<string, string> convertDic)
        {
            // This calls a static member of ClassifierInformation directly, so no classifier
            // lookup is involved; it works on the list passed in and returns nothing.
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }

        /// <summary>
        /// Whether classifierInformationDic holds the classifier.
        /// </summary>
        internal static bool HasClassifierInformation(ClassifierType classifierName)
        {
            // Lets callers test a classifier before the indexer-based lookups in this class, which
            // throw for an unknown key.
            return classifierInformationDic.ContainsKey(classifierName);
        }

        /// <summary>
        /// 指定Classifierに必要な最低の参照領域数を取得する
        /// </summary>
        /// <param name="classifierName"></param>
        /// <returns></returns>
        public static int GetMinimumReferenceRegionNumber(ClassifierType classifierName)
        {
            // The count comes straight from the classifier's entry; there is no fallback value for
            // a classifier that is not registered.
            return classifierInformationDic[classifierName].MinimumReferenceCount;
        }

        /// <summary>
        /// 機械学習メソッドかどうかを判定する
        /// </summary>
        /// <param name="method">判定対象のメソッド</param>
        /// <returns>機械学習メソッドのときtrue</returns>
        public static bool IsMachineLearningMethod(ImagingMethod method)
        {
            // A null method is reported as not machine learning instead of raising.
            if (method == null)
            {
                return false;
            }

            var isML = false;

            // Only MetaMethod and MLMethod can yield true; every other method type returns the
            // initial false.
            if (method.MethodType == AnalysisMethodType.MetaMethod)
            {
                foreach (var param in method.ParameterList)
                {
                    // 変数名methodの時はkeyDataListであるため
                    if (param.Name != METHOD_PARAMETER_NAME)
                    {
                        continue;
                    }
                    // 変数型チェックのみ実施
                    if (!(param.ValueObj is KeyDataList dataList))
                    {
                        // Parameters with the expected name but a value of another type are
                        // skipped silently.
                        continue;
                    }
                    // isML is overwritten for each matching parameter, but the break keeps the
                    // first true. For example, with parameters A (key not listed) and B (key
                    // listed), isML is false after A, becomes true after B, and the loop stops.
                    // The result is therefore true if any matching parameter's key is listed.
                    isML = machineLearningMethodList.Contains(dataList.KeyName);
                    if (isML)
                    {
                        break;
                    }
                }
            }
            else if (method.MethodType == AnalysisMethodType.MLMethod)
            {
                foreach (var param in method.ParameterList)
                {
                    // For ML methods, having a parameter named "ml" is enough; its value is never
                    // examined.
                    if (param.Name != "ml")
                    {
                        continue;
                    }
                    isML = true;
                    break;
                }
            }
            return isML;
        }

        /// <summary>
        /// DLメソッドかどうかを判定する
        /// </summary>
        /// <param name="method">判定対象のメソッド</param>
        /// <returns>DLメソッドのときtrue</returns>
        public static bool IsDeepLearningMethod(ImagingMethod method)
        {
            // A null method is reported as not deep learning.
            if (method == null)
            {
                return false;
            }

            var isDL = false;

            // Meta methods are judged by the KeyName of their method-parameter KeyDataList, in the
            // same way as the machine-learning check.
            if (method.MethodType == AnalysisMethodType.MetaMethod)
            {
                foreach (var param in method.ParameterList)
                {
                    // 変数名methodの時はkeyDataListであるため
                    if (param.Name != METHOD_PARAMETER_NAME)
                    {
                        continue;
                    }
                    // 変数型チェックのみ実施
                    if (!(param.ValueObj is KeyDataList dataList))
                    {
                        continue;
                    }
                    // As in the machine-learning check, the break keeps the first match, so any
                    // listed key makes the result true.
                    isDL = deepLearningMethodNameList.Contains(dataList.KeyName);
                    if (isDL)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Non-meta methods of any type are judged by the string form of their MethodName
                // against deepLearningMethodNameList.
                isDL = deepLearningMethodNameList.Contains(method.MethodName.ToString());
            }
            return isDL;
        }

        /// <summary>
        /// DLメソッドかどうかを判定する
        /// </summary>
        /// <param name="method">判定対象のメソッド</param>
        /// <param name="dlMethods">DLising事前呼出し対象の親メソッドのリスト</param>
        /// <returns>DLメソッドのときtrue</returns>
        public static bool IsDeepLearningMethod(ImagingMethod method, List<string> dlMethods)
        {
            if (method == null)
            {
                return false;
            }

            var isDL = false;

            // Unlike the other overload, non-meta methods always give false here. The list checked
            // is the caller's dlMethods, not deepLearningMethodNameList.
            if (method.MethodType == AnalysisMethodType.MetaMethod)
            {
                foreach (var param in method.ParameterList)
                {
                    // 変数名methodの時はkeyDataListであるため
                    if (param.Name != METHOD_PARAMETER_NAME)
                    {
                        continue;
                    }
                    // 変数型チェックのみ実施
                    if (!(param.ValueObj is KeyDataList dataList))
                    {
                        continue;
                    }
                    // dlMethods is read only when a method parameter holding a KeyDataList is
                    // found, so a null list fails only at that point.
                    isDL = dlMethods.Contains(dataList.KeyName);
                    if (isDL)
                    {
                        break;
                    }
                }
            }
            return isDL;
        }

        #region Step2へ移行できなかったメソッドの代替用定義
        /// <summary>
        /// Each definition in this region ignores all of its arguments and returns null.
        /// </summary>
        internal static IImageData nucleusReferenceRegion(IImageData src, IImageData src2, IImageData src3, KeyDataList method, double cellDiameter, KeyDataList divisionMode, int iteration, double minGrayOffset, MinMax<decimal> range, bool leaveOutEdge, bool rangeMode, bool trainMode)
            => null;
        internal static IImageData nucleusBody(IImageData src, IImageData src2, IImageData src3, KeyDataList method, double cellDiameter, string referenceRegion, KeyDataList divisionMode, int iteration, double minGrayOffset, double minThreshold, MinMax<decimal> range, bool leaveOutEdge, bool exclusiveOfReferenceRegion, bool rangeMode, bool trainMode)
            => null;
        internal static IImageData cellularGranule(IImageData src, KeyDataList method, double granuleDiameter, KeyDataList divisionMode, double minGrayOffset, MinMax<decimal> range, bool leaveOutEdge, bool emphasizeSmallObject, bool rangeMode, bool trainMode)
            => null;
        internal static IImageData neurite(IImageData src, IImageData src2, IImageData src3, KeyDataList method, double neuriteThickness, double minBranchLength, string referenceRegion, double minGrayOffset, MinMax<decimal> range, bool skeleton, bool emphasizeSmallObject, bool rangeMode, bool trainMode)
            => null;
        internal static IImageData dendrite(IImageData src, KeyDataList method, double filamentThickness, string subRegion1, string subRegion2, double minBranchLength, double minGrayOffset, MinMax<decimal> range, bool skeleton, bool emphasizeSmallObject, bool rangeMode, bool trainMode)
            => null;
        internal static IImageData makeSubRegion(string referenceRegion, double expandDistance) 
            => null;

        internal static IImageData makeRingSubRegion(string referenceRegion, double boundaryDistance)
            => null;

        internal static IImageData mlTrain(IImageData src, KeyDataList method)
            => null;
        #endregion

    }

    /// <summary>
    /// メソッドの情報
    /// 設定値が必要なもののみ
    /// 各アルゴリズムの名称は、WFで利用するため変更禁止
    /// </summary>
    public class InformationType
    {
        /// <summary>
        /// key: メソッドid, value: method
        /// </summary>
        public Dictionary<int, Delegate> DelegateDic;

        /// <summary>
        /// key:パラメータ名
        /// </summary>
        public Dictionary<string, object> ValueInfoMap;

        /// <summary>
        /// イメージングメソッド情報
        /// </summary>
        public ImagingMethodInfo ImagingMethodInfo;
    }
}
